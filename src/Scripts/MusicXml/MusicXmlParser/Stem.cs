/*
 * Holds a note stem's direction, side and length. The constructor assigns all three fields, so its
 * defaults (NONE, LEFT, 3) apply whenever arguments are omitted, and only the length can change
 * afterwards.
 */
using UnityEngine;

namespace MusicXml
{
    public class Stem
    {
        private STEM_DIRECTION _direction = STEM_DIRECTION.UP;
        private STEM_POSITION _position = STEM_POSITION.RIGHT;
        private int _length = 3;

        public Stem(STEM_DIRECTION direction = STEM_DIRECTION.NONE, STEM_POSITION position = STEM_POSITION.LEFT, int length = 3)
        {
            _direction = direction;
            _position = position;
            _length = length;
        }

        public STEM_DIRECTION GetDirection()
        {
            return _direction;
        }

        public STEM_POSITION GetPosition()
        {
            return _position;
        }

        public int GetLength()
        {
            return _length;
        }

        public void SetLength(int length)
        {
            _length = length;
        }
    }
}
