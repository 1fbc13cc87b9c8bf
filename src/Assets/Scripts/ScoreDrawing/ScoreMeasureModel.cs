/*
 * Names five kinds of bar line a measure can be drawn with.
 */
namespace ScoreDrawing
{
    public enum BarLineDrawType
    {
        Normal,
        End,
        RepeatStart,
        RepeatEnd,
        Segment    
    }
}
