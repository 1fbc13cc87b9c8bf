/*
 * Enumerations for stem direction and stem side used in note rendering.
 */
namespace MusicXml
{
    public enum STEM_DIRECTION
    {
        NONE = 0,
        UP = 1,
        DOWN = 2
    }
    public enum STEM_POSITION
    {
        LEFT = 1,
        RIGHT = 2
    }
}
