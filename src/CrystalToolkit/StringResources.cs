/*
 * Gives typed access to the "CrystalToolkit.StringResources" resources in this assembly; the
 * controller uses them for its corrupted-image message box. The ResourceManager is created on
 * first use and then reused. Each string property looks up its key with Culture, and a null
 * Culture makes the lookup use the current UI culture.
 */
namespace CrystalToolkit {
    [
        global::System.Diagnostics.DebuggerNonUserCodeAttribute(),
        global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(),
        global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")
    ]
    internal class StringResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal StringResources() {
        }

        [
            global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)
        ]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Creates the manager only on the first access; later calls return the same
                // instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp =
                        new global::System.Resources.ResourceManager("CrystalToolkit.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [
            global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)
        ]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting Culture overrides the UI culture for every lookup in this class.
            set {
                resourceCulture = value;
            }
        }

        internal static string CORRUPT_IMAGE_CAPTION {
            get {
                return ResourceManager.GetString("CORRUPT_IMAGE_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        /// Used as a format string whose one argument is the image's display name.
        /// </summary>
        internal static string CORRUPT_IMAGE_SELECTED {
            get {
                return ResourceManager.GetString("CORRUPT_IMAGE_SELECTED", resourceCulture);
            }
        }
    }
}
