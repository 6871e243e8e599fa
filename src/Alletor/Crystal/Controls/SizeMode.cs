/*
 * How the picture show sizes its image: scrolled at a zoom factor, or stretched to fit.
 */
namespace Alletor.Crystal.Controls
{
    public enum SizeMode
    {
        Scrollable,
        RatioStretch
    }
}
