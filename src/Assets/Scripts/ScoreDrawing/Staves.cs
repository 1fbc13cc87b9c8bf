/*
 * Draws every staff line as a horizontal black line through LineUtils.Line, stacking staves
 * downward from the start position held in StaveDrawInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ScoreDrawing { 
    public class Staves
    {
        //对象属性
        private StaveDrawInfo _info;

        //构造方法
        public Staves(StaveDrawInfo info, Canvas canvas)
        {
            _info = info;
            //绘制线条
            List<Vector3> lineList = new List<Vector3>();

            for (int i = 0; i < info._staveCnt; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    lineList.Clear();
                    // Each stave has five lines, lineInterval apart, and the next stave begins
                    // staveInterval below the previous stave's bottom line. For example, with
                    // lineInterval 10 and staveInterval 40, stave i = 1, line j = 0 sits at
                    // startPos.y - 80.
                    lineList.Add(new Vector3(_info.startPos.x, _info.startPos.y - j * info._lineInterval - i * (info._staveInterval + 4 * info._lineInterval), 0));
                    // Every line runs systemLength + endingLength to the right of startPos.x.
                    lineList.Add(new Vector3(_info.startPos.x + info.systemLength + info.endingLength,
                        _info.startPos.y - j * info._lineInterval - i * (info._staveInterval + 4 * info._lineInterval), 0));
                    LineUtils.Line(canvas, "stave", lineList, Color.black, info._lineWidth);
                }
            }
        }

        //调整谱表间距（点击放大缩小按钮使用）
        public void AdjustStaveInterval(float interval)
        {
            _info._staveInterval = interval;
        }

        //调整行间距（点击放大缩小按钮使用）
        public void AdjustLineInterval(float interval)
        {
            _info._lineInterval = interval;
        }
    }
}
