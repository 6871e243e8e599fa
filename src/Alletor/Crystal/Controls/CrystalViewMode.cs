/*
 * The four display states that the picture show controller switches between.
 */
namespace Alletor.Crystal.Controls
{
    public enum CrystalViewMode
    {
        ThumbView,
        ImageView,
        SlideShowMode,
        FullScreenView
    }
}
