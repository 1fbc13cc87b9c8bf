/*
 * Lays out a parsed MusicXML score on a Unity UI canvas as staff systems, placing note prefabs,
 * text and Vectrosity lines under the scene object named scrollContent. The constructor reads key,
 * time, clefs and divisions from part 1's first measure and precomputes the beats in each measure.
 * Draw or DrawInSingleLine then splits the measures into systems with CalSystemCount and calls
 * _DrawSystem once per system, moving down by the height each call returns. Within a system the
 * order matters: DrawStartOfSystem sets _headLength and the width left for measures, DrawBarLine
 * turns that width into noteLengthInSystem, and only then do DrawMeasure and DrawNote place notes
 * using that per-beat length. Ties, slurs and octave-shift lines are drawn last, from the note
 * objects already placed. currentMeasure is the running measure index shared across systems, and
 * only _DrawSystem advances it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Vectrosity;
using MusicXml;


namespace ScoreDrawing
{
    public class DrawScrore
    {
        //存放八度移位线段信息的变量
        private struct octaveShiftNode
        {
            /// <summary>
            /// Start and end are positions within the current system (the loop index in
            /// _DrawSystem), not indices into the whole measure list. ocValue is copied from the
            /// first shifted measure, and its sign picks the fixed y values and labels that
            /// ProcOcList uses.
            /// </summary>
            public int startMeasureId;
            public int endMeasureId;
            public int ocValue;
            public Vector3 startPosition;
            /// <summary>
            /// Set only when a run extends past its first measure; ProcOcList recomputes the length
            /// itself from the two ids.
            /// </summary>
            public float length;
        }
        /// <summary>
        /// Each inner list holds a slur's start note and, once matched in _DrawSystem, its stop
        /// note; lists left with one note are skipped when drawing.
        /// </summary>
        private List<List<Note>> slurList = new List<List<Note>>();
        /// <summary>
        /// Rebuilt for every system, so ties are only paired when both ends fall in the same
        /// system.
        /// </summary>
        private List<tieListNode> tieList = new List<tieListNode>();
        private struct tieListNode
        {
            /// <summary>
            /// Holds the start note first and the matched stop note second; a stop is only added
            /// while the list has one entry, so it never grows past two.
            /// </summary>
            public List<Note> tieNodes;
            public int totalNotes;   //和弦应该显示多少个音符
            public int chordPos;     //当前结尾点是和弦第几个音符
        }

        /// <summary>
        /// Octave-shift runs of the system being drawn; replaced at the start of each _DrawSystem
        /// and cleared after ProcOcList.
        /// </summary>
        private List<octaveShiftNode> ocList = new List<octaveShiftNode>();
        /// <summary>
        /// One beam level of a beam group. Level 1 (number 1) spans all beamed notes and stores, in
        /// crossPointList, where each stem meets the beam; higher levels leave number at 0 and
        /// reuse those crossing points.
        /// </summary>
        private class BeamInfo
        {
            public List<Note> noteList;
            public List<Vector3> crossPointList;
            public int number;
            public float slope;
        }
        /// <summary>
        /// One entry per beam group in the measure being drawn, each a list of levels with index 0
        /// the primary beam; cleared at the start of each DrawMeasure.
        /// </summary>
        private List<List<BeamInfo>> beamsList = new List<List<BeamInfo>>();
        /// <summary>
        /// Step labels made by ShowNoteStep, kept so that later calls only toggle them.
        /// </summary>
        private List<Text> stepTexts = new List<Text>();
        /// <summary>
        /// Largest absolute beam slope (rise over run) that ProcBeamList accepts before it
        /// lengthens a stem end.
        /// </summary>
        private const float MaxSlope = 0.1f;
        /// <summary>
        /// Beats per measure by list index, the larger of the staff 1 and staff 2 sums from
        /// CalEachMeasureNotes; sized by totalMeasures.
        /// </summary>
        private float[] measureNotes;
        /// <summary>
        /// Parsed from the first measure in _GetScoreInfo; _GetRealDivisions falls back to it when
        /// no note of the beat type exists.
        /// </summary>
        private int divisions = 0;
        /// <summary>
        /// Number of measures in each system, filled by CalSystemCount and indexed by system id in
        /// _DrawSystem and DrawBarLine.
        /// </summary>
        private List<int> systemMeasuresList;
        /// <summary>
        /// The Measure objects of each system, parallel to systemMeasuresList; DrawBarLine reads
        /// barline, repeat and direction data from it.
        /// </summary>
        private List<List<Measure>> measuresListInSystem;

        private List<GameObject> _notePrefabs;
        private Score _score;
        /// <summary>
        /// Horizontal length of one beat in the current system. DrawBarLine sets it, and every note
        /// advance, rest offset and ScrollSpeed uses it, so its value changes from system to
        /// system.
        /// </summary>
        private float noteLengthInSystem;
        private Canvas _canvas;
        /// <summary>
        /// Layout constants. If still null when a system is drawn, _DrawSystem creates a default
        /// StaveDrawInfo and keeps it here, so all later calls share and change the same object.
        /// </summary>
        private StaveDrawInfo _customInfo = null;
        /// <summary>
        /// systemLength minus _headLength, as returned by DrawStartOfSystem; the width that the
        /// measures of a system share.
        /// </summary>
        private float lengthForMeasures;
        /// <summary>
        /// Width taken by clefs, key and time signature plus 10. It is set only when staves are
        /// drawn; otherwise it keeps its last value, which is 0 at first.
        /// </summary>
        private float _headLength;
        /// <summary>
        /// Fixed number of measures per system when above 0; 0 lets CalMeasuresNextSystem choose by
        /// beat count.
        /// </summary>
        private int _customMeasuresPerSystem = 0;
        /// <summary>
        /// When above 0, _DrawSystem returns this as the system height instead of the computed one.
        /// </summary>
        private float _customSystemInterval = 0f;
        /// <summary>
        /// When true, no staff lines, clefs, key or time signature are drawn, plain barlines are
        /// skipped, and system height and lyric styling change.
        /// </summary>
        private bool noStave = false;

        private int actualCnt = 0; // 已计算的Staves实际行数

        /// <summary>
        /// Key signature as text. It is parsed with int.Parse where sharps or flats are drawn, so
        /// it must hold an integer; positive values draw sharps and negative values draw flats.
        /// </summary>
        private string fifth;
        private int beatType;
        private int beats;
        private int staves;

        /// <summary>
        /// Set from the measure list count in _GetScoreInfo, only while it is still 0; it sizes
        /// measureNotes and caps the measures per system.
        /// </summary>
        private int totalMeasures;
        private float[] stavePositions;
        private Vector3 _startPos;
        private List<Measure> _measureList;
        /// <summary>
        /// Running index into _measureList of the next measure to draw. _DrawSystem advances it
        /// once per drawn measure, and DrawBarLine reads it as the system's first measure, so it
        /// must not move before DrawBarLine runs.
        /// </summary>
        private int currentMeasure;
        /// <summary>
        /// Clef per staff from the first measure; placement code uses index 0 for staff "1" and
        /// index 1 for staff "2".
        /// </summary>
        private List<ClefInfo> clefs;
        /// <summary>
        /// Measure numbers (not list indices) drawn in each system, in order; GetSystemNumber
        /// searches it.
        /// </summary>
        private List<List<int>> _measuresInSystem;

        /// <summary>
        /// Set by DrawInSingleLine and not cleared anywhere in this class; it switches spacing to
        /// one long line.
        /// </summary>
        private bool isSingleLineMode = false;
        /// <summary>
        /// True only when the current screen resolution is exactly 1920 wide; ProcOcList then
        /// shifts and enlarges the octave lines.
        /// </summary>
        private bool isWideScreen = false;
        /// <summary>
        /// Stores the inputs and uses part 1's measures when no list is given. _GetScoreInfo must
        /// run before CalEachMeasureNotes, because it sets totalMeasures, which sizes measureNotes,
        /// and beatType and divisions, which _getNoteScale needs. Nothing is drawn until Draw or
        /// DrawInSingleLine is called.
        /// </summary>
        public DrawScrore(
            Score score, 
            Canvas canvas, 
            List<GameObject> notePrefabs, 
            List<Measure> measureList = null, 
            bool noStave = false)
        {
            Debug.Log("current Resolution: " + Screen.currentResolution);
            if(Screen.currentResolution.width == 1920)
            {
                isWideScreen = true;
            }

            _notePrefabs = notePrefabs;
            _canvas = canvas;
            _score = score;
            this.noStave = noStave;

            totalMeasures = 0;
            currentMeasure = 0;

            if (measureList == null)
            {
                _measureList = _score.GetPart(1).GetMeasureList();
            }
            else
                _measureList = measureList;

            _GetScoreInfo();
            CalEachMeasureNotes();

            _headLength = 0;

            slurList = new List<List<Note>>();
            tieList = new List<tieListNode>();
            beamsList = new List<List<BeamInfo>>();
            _measuresInSystem = new List<List<int>>();
        }

        //Code Description: 删掉已经显示的层
        public void DestroyLine()
        {
            UnityEngine.Object[] lines = GameObject.FindObjectsOfType(typeof(VectorLine));
            foreach (UnityEngine.Object l in lines)
            {
            }
            // Detaching only unparents the children of the object named staffCanvas; they stay in
            // the scene. GameObject.Find returns null when no active object has that name, so that
            // object must be present.
            GameObject scoreShowCanvas = GameObject.Find("staffCanvas");
            scoreShowCanvas.transform.DetachChildren();
        }

        //Code Description: 获取行首标记的长度
        public float GetHeadLength()
        {
            // Set by DrawStartOfSystem while drawing, so it is 0 until a system with staves has
            // been drawn.
            return _headLength;
        }

        //Code Description: 核心代码，显示
        public float Draw(Vector2 v2)
        {
            // Draws every system from top to bottom starting at v2 and returns the total height
            // used. Example: a start y of 0 and two systems of height 460 each leave _startPos.y
            // at -920, so 920 is returned.
            string mode;
            if (isSingleLineMode)
                mode = "当前绘制模式：横屏走谱";
            else
                mode = "当前绘制模式：竖屏滚谱";

            Debug.Log(mode);
            _startPos = new Vector3(v2.x, v2.y, 0);
            // CalSystemCount always splits from the first measure, while _DrawSystem reads from
            // currentMeasure, so the two agree only when currentMeasure is still 0 here.
            actualCnt = CalSystemCount();
            for (int i = 0; i < actualCnt; i++)
            {
                _startPos.y -= _DrawSystem(_startPos, i);
            }
            return -(_startPos.y - v2.y);
        }

        //Code Description: 获取实际行数
        public int GetSystemCount()
        {
            // Number of systems counted by the last Draw or DrawInSingleLine; 0 before either
            // runs.
            return actualCnt;
        }


        //Code Description: 设置实例显示的自定义常数
        public void SetDrawInfo(StaveDrawInfo info)
        {
            // Applies to systems drawn after this call; _DrawSystem writes startPos, _staveCnt
            // and, in single-line mode, systemLength into this same object.
            this._customInfo = info;
        }

        //Code Description: 获取实例显示的自定义常数
        public StaveDrawInfo GetDrawInfo()
        {
            return this._customInfo;
        }

        /// <summary>
        /// Labels are built only while the cache is empty, one for each note that has a drawn
        /// object and is not a rest, so this must follow a draw; later calls only show or hide the
        /// cached labels. It reads _customInfo, which is null until a draw or SetDrawInfo supplies
        /// it.
        /// </summary>
        public void ShowNoteStep(bool show)
        {
            if (show)
            {
                if (stepTexts.Count == 0)
                {
                    foreach (Measure measure in _measureList)
                    {
                        foreach (Note note in measure.GetNoteList())
                        {
                            if (note.drawObj == null || note.isRest)
                                continue;
                            // Copies the scene object named TextPrefab. The font size is one line
                            // interval plus 4, for example 24 for an interval of 20, and the label
                            // sits one interval right of the note head.
                            Text txtStep = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                            txtStep.name = "txtStep";
                            txtStep.text = note.step;
                            txtStep.fontSize = (int)(_customInfo._lineInterval + 4);
                            txtStep.color = Color.black;

                            txtStep.transform.SetParent(GameObject.Find("scrollContent").transform);
                            RectTransform stepTrans = txtStep.GetComponent<RectTransform>();
                            stepTrans.anchorMin = new Vector2(0, 1f);
                            stepTrans.anchorMax = new Vector2(0, 1f);
                            stepTrans.localScale = new Vector3(1f, 1f, 1f);
                            Vector3 headPos = note.drawObj.transform.localPosition;
                            txtStep.transform.localPosition = new Vector3(headPos.x + _customInfo._lineInterval, headPos.y, 1f);
                            stepTexts.Add(txtStep);
                        }
                    }
                }
                foreach (Text txtStep in stepTexts)
                    txtStep.gameObject.SetActive(true);
            }
            else
            {
                foreach (Text txtStep in stepTexts)
                    txtStep.gameObject.SetActive(false);
            }
        }

        //Code Description: 每个谱表的纵向间隔距离
        public void SetSystemInterval(float interval)
        {
            // Values above 0 replace the computed height returned by _DrawSystem, so every system
            // steps down by the same amount.
            _customSystemInterval = interval;
        }

        public void SetMeasuresPerSystem(int num)
        {
            // Values above 0 are used by CalMeasuresNextSystem as long as that many measures
            // remain from the system's first measure; otherwise it falls back to the beat-based
            // split.
            _customMeasuresPerSystem = num;
        }

        //添加练习模式显示
        public Vector2 DrawInSingleLine(Vector2 v2)
        {
            // Switches to one-line mode for this draw and every later one. CalMeasuresNextSystem
            // then uses bounds of 9000 to 9999 beats, so the whole list normally forms one system.
            isSingleLineMode = true;

            _startPos = new Vector3(v2.x, v2.y, 0);
            actualCnt = CalSystemCount();
            for (int i = 0; i < actualCnt; i++)
            {
                _startPos.y -= _DrawSystem(_startPos, i);
            }
            // The width is 2048 for each group of first-measure beats counted in measures: 16
            // measures with 4 beats give 2048 * 4 = 8192. The second value is the height used, as
            // in Draw.
            return new Vector2(2048f * (_measureList.Count *1f / _score.GetFirstMeasureBeats()), -(_startPos.y - v2.y));

        }

        //Code Description: 绘制一个谱表
        float _DrawSystem(Vector3 pos, int systemID)
        {
            // Draws one system at pos and returns the vertical step to the next one. It uses
            // systemMeasuresList[systemID] measures starting at currentMeasure, then pairs and
            // draws ties and slurs among the notes of just these measures, so a tie or slur whose
            // other end is in another system keeps one note and is not drawn.
            Debug.Log("准备绘制一行五线谱");

            float height = 0;
            List<Note> noteListInSystem = new List<Note>();
            bool firstSystem = false;
            StaveDrawInfo info;
            // The default created here is stored, so later systems and ShowNoteStep see the same
            // object.
            if (_customInfo == null)
            {
                info = new StaveDrawInfo();
                _customInfo = info;
            }
            else
            {
                info = _customInfo;
            }
            Debug.Log("info.systemlenngth： "+ info.systemLength);
            info.startPos = new Vector3(pos.x, pos.y, 0);
            info._staveCnt = _score.GetStaves();

            if(isSingleLineMode)
            {
                // Scales the shared systemLength by the measure count over the first measure's
                // beats; for example, 1000 with 12 measures of 4 beats becomes 3000. Because info
                // is kept between systems, each system drawn in this mode multiplies it again.
                info.systemLength = info.systemLength * (_measureList.Count * 1f / _score.GetFirstMeasureBeats());
            } 

            Debug.Log("info.systemlenngth： " + info.systemLength);

            //绘制标示符
            Debug.Log("绘制行首标示");
            // currentMeasure is 0 only for the first system, and only that system gets the time
            // signature from DrawStartOfSystem.
            if (currentMeasure == 0) firstSystem = true;
            // Must come before DrawBarLine, because it sets _headLength and returns
            // lengthForMeasures, from which DrawBarLine derives noteLengthInSystem.
            lengthForMeasures = DrawStartOfSystem(info, firstSystem);

            DrawBarLine(info, systemID);

            // endingLength is set to three quarters of this system's beat length before the staves
            // are built from info.
            if (isSingleLineMode)
                info.endingLength = noteLengthInSystem * 0.75f; 

            // The Staves instance is only built when staves are wanted, and the reference is not
            // kept.
            if (!noStave)
                new Staves(info, _canvas);

            Vector3 measurePos = new Vector3(pos.x + _headLength, pos.y, pos.z);

            // 如果是第一行，而且是练习模式
            if(firstSystem && isSingleLineMode)
            {
                // In single-line mode the first system starts one beat further right for 3-beat
                // pieces and 1.25 beats further for any other beat count; for example, 125 units
                // with a beat length of 100.
                if (_score.GetFirstMeasureBeats() == 3)
                    measurePos.x = measurePos.x + noteLengthInSystem * 1f;
                else
                    measurePos.x = measurePos.x + noteLengthInSystem * 1.25f;
            }

            ocList = new List<octaveShiftNode>();
            // True while a run of shifted measures is open. A measure with stopOctave closes the
            // run, and the next shifted measure starts a new one.
            bool octFlag = false;

            List<int> measuresInSystem = new List<int>();
            for (int i = 0; i < systemMeasuresList[systemID]; i++)
            {
                //八度移位线时候考虑measure中标记
                if (_measureList[currentMeasure].octaveShift != 0)
                {
                    Debug.Log("八度连线标记处理，小节：" + currentMeasure);
                    if (false == octFlag)
                    {
                        octaveShiftNode ocNode = new octaveShiftNode();
                        ocNode.startMeasureId = i;
                        ocNode.endMeasureId = i;
                        ocNode.ocValue = _measureList[currentMeasure].octaveShift;
                        octFlag = true;
                        ocNode.startPosition = measurePos;
                        ocList.Add(ocNode);
                        Debug.Log("Octave shift from " + measurePos);
                    }
                    else
                    {
                        // octaveShiftNode is a struct, so the copy is changed and then written
                        // back to the list.
                        octaveShiftNode ocNode = ocList[ocList.Count - 1];
                        ocNode.endMeasureId = i;
                        // Example: lengthForMeasures 1800, 12 measures in the list and a run over
                        // system positions 2 to 4 give 1800 / 12 * 3 = 450.
                        ocNode.length = lengthForMeasures / _measureList.Count * (ocNode.endMeasureId - ocNode.startMeasureId + 1);
                        ocList[ocList.Count - 1] = ocNode;
                        if (_measureList[currentMeasure].stopOctave)
                        {
                            octFlag = false;
                            Debug.Log("ocNode.Length:" + ocNode.length);
                        }
                    }
                }

                Debug.Log("绘制小节ID：" + currentMeasure);

                // DrawMeasure returns the x after the measure's last advance, and that x becomes
                // the next measure's start.
                measurePos.x = DrawMeasure(currentMeasure, info, measurePos);

                Measure measure = _measureList[currentMeasure];
                // Records measure numbers, not indices, for GetSystemNumber.
                measuresInSystem.Add(measure.MeasureNumber);
                foreach (Note note in measure.GetNoteList())
                {
                    noteListInSystem.Add(note);
                }
                currentMeasure++;
            }
            _measuresInSystem.Add(measuresInSystem);
            ProcOcList();
            ocList.Clear();
            tieList.Clear();
            // Pairs ties by scanning the system's notes in order. Each start opens a node, and
            // each stop completes every open node with the same step and octave, so two open
            // starts of the same pitch both receive that stop.
            for (int i = 0; i < noteListInSystem.Count; i++ )
            {
                Note note = noteListInSystem[i];
                if (note.tieTypeList.Count > 0)
                {
                    foreach(string type in note.tieTypeList)
                    {
                        if (type == "start")
                        {
                            tieListNode tNode = new tieListNode();
                            tNode.tieNodes = new List<Note>();
                            tNode.tieNodes.Add(noteListInSystem[i]);
                            int chordTotal = 1;
                            int chordCurrent = 1;

                            // For a chord note, walks back through prevNote while the neighbours
                            // carry tie marks, adding each one to the total and to this note's
                            // position. The walk ends at the chord's first note, the one without
                            // isChord.
                            Note prevNote = note.prevNote;
                            if (note.isChord)
                            {
                                while (prevNote != null)
                                {
                                    if (prevNote.tieTypeList.Count > 0)
                                    {
                                        chordTotal++;
                                        chordCurrent++;
                                        if (!prevNote.isChord)
                                        {
                                            break;
                                        }
                                        prevNote = prevNote.prevNote;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            // Then counts the tied chord notes that follow within the system.
                            // Example: a three-note chord tied on every note gives totalNotes 3
                            // for each node, with chordPos 1, 2 and 3 in order.
                            int tempIndex = 1;
                            if (i + tempIndex < noteListInSystem.Count)
                            {
                                Note nextNote = noteListInSystem[i + tempIndex];

                                while (nextNote.isChord)
                                {
                                    if (nextNote.tieTypeList.Count > 0)
                                    {
                                        chordTotal++;
                                        tempIndex++;
                                        if (i + tempIndex < noteListInSystem.Count)
                                        {

                                            nextNote = noteListInSystem[i + tempIndex];
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            tNode.totalNotes = chordTotal;
                            tNode.chordPos = chordCurrent;
                            if(chordTotal>1)
                            {
                                Debug.Log("chordTotal:" + chordTotal + "/tCurrent:" + chordCurrent);
                            }
                            tieList.Add(tNode);
                        }
                        else if (type == "stop")
                        {
                            foreach(tieListNode tNode in tieList)
                            {
                                if(tNode.tieNodes.Count == 1 && tNode.tieNodes[0].step == note.step && tNode.tieNodes[0].octave == note.octave)
                                    tNode.tieNodes.Add(noteListInSystem[i]);
                            }
                        }
                    }
                }
            }
            // Drawn after all measures, so each note's drawObj already holds its final position,
            // including chord shifts.
            ProcTieList(info);

            // Slurs pair like ties but by slurNumber: a stop attaches to every still-open slur
            // with the same number.
            slurList.Clear();
            foreach (Note note in noteListInSystem)
            {
                if (note.hasSlur)
                {
                    if (note.slurState == Note.SLUR_STATE.START)
                    {
                        slurList.Add(new List<Note>());
                        slurList[slurList.Count - 1].Add(note);
                    }
                    else if (note.slurState == Note.SLUR_STATE.STOP)
                    {
                        foreach (List<Note> slur in slurList)
                        {
                            if (slur.Count == 1 && slur[0].slurNumber == note.slurNumber)
                                slur.Add(note);
                        }
                    }
                }
            }
            ProcSlurList(info);

            // Example: 2 staves, a line interval of 20, a stave interval of 100 and a system
            // interval of 200 give 2*20*4 + 100 + 200 = 460.
            height = info._staveCnt * info._lineInterval * 4 + (info._staveCnt - 1) * info._staveInterval + info.systemInterval; //行间距

            if(noStave) 
            {
                // Without staves, 8 more line intervals are added, which is 160 for an interval of
                // 20.
                height += info._lineInterval * 8;
            }
            if (_customSystemInterval > 0)
                return _customSystemInterval;
            return height;
        }

        //Code Description: Set the octave shift start sign and end sign
        private void ProcOcList()
        {
            // Draws each octave run as a dashed Vectrosity line built from fixed x and y values
            // (moved further left on 1920-wide screens). The line is placed by its rect
            // transform's position and followed by two text labels.
            foreach (octaveShiftNode ocNode in ocList)
            {
                // Recomputed from the ids rather than read from the node, so runs that span a
                // single measure also get a length.
                float ocLength = lengthForMeasures / _measureList.Count * (ocNode.endMeasureId - ocNode.startMeasureId + 1);
                List<Vector3> linePoints = new List<Vector3>();
                float start_x = -1300;
                if(isWideScreen)
                {
                    start_x -= 250;
                }
                float y_pos;
                if (ocNode.ocValue > 0)
                {
                    y_pos = -1550;
                }
                else
                { 
                    y_pos = -500;
                }
                linePoints.Add(new Vector3(start_x, y_pos, ocNode.startPosition.z));
                // Points come in pairs for LineType.Discrete. Each step adds two points 15 apart,
                // giving dashes 15 long with gaps 15 long, and the first point pairs with the
                // first added point. Example: a length of 450 gives (450 + 150) / 15 = 40 steps,
                // covering 1200 units of dashes and gaps.
                int num_step = (int)((ocLength+150)/15);
                int i;
                for (i = 0; i < num_step; i++)
                {
                    start_x += 15;
                    linePoints.Add(new Vector3(start_x,y_pos,ocNode.startPosition.z));
                    start_x += 15;
                    linePoints.Add(new Vector3(start_x,y_pos,ocNode.startPosition.z));
                }
                // The extra point pairs with the last dash point and draws a 100-long vertical end
                // stroke, upward for positive shifts and downward otherwise.
                if (ocNode.ocValue > 0)
                {
                    linePoints.Add(new Vector3(start_x, y_pos+100, ocNode.startPosition.z));
                }
                else
                {
                    linePoints.Add(new Vector3(start_x, y_pos-100, ocNode.startPosition.z));
                }
                VectorLine v_Line = new VectorLine("octave shift", linePoints, 3f, LineType.Discrete);
                v_Line.color = Color.black;
                v_Line.SetCanvas(_canvas);
                v_Line.rectTransform.SetParent(GameObject.Find("scrollContent").transform);
                v_Line.rectTransform.gameObject.tag = "octave shift";
                // The points are relative to the line's rect, so the position set below, 80 left
                // of the run's first measure, places the whole line.
                RectTransform lineTrans = v_Line.rectTransform;
                lineTrans.anchorMin = new Vector2(0, 1f);
                lineTrans.anchorMax = new Vector2(0, 1f);
                lineTrans.pivot = new Vector2(0, 0);
                
                //set the relative position of the octavef line
                v_Line.rectTransform.localPosition = new Vector3(ocNode.startPosition.x - 80, ocNode.startPosition.y, ocNode.startPosition.z);

                if(isWideScreen)
                {
                    v_Line.rectTransform.localScale = new Vector3(1.3f, 1.3f, 1f);
                }
                v_Line.Draw();

                //draw the start sign --- 8 va
                if (ocNode.ocValue > 0)
                {
                    // Both branches create an 8 label and a smaller suffix label at fixed y values
                    // chosen by the sign of ocValue, tagged "octave shift" like the line.
                    Text txtOc = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                    txtOc.tag = "octave shift";
                    txtOc.text = "8";
                    txtOc.fontSize = 60;
                    txtOc.fontStyle = FontStyle.BoldAndItalic;
                    txtOc.color = Color.black;

                    txtOc.transform.SetParent(GameObject.Find("scrollContent").transform);
                    RectTransform txtOcTrans = txtOc.GetComponent<RectTransform>();
                    txtOcTrans.anchorMin = new Vector2(0, 1f);
                    txtOcTrans.anchorMax = new Vector2(0, 1f);
                    txtOcTrans.localScale = new Vector3(1f, 1f, 1f);
                    txtOc.transform.localPosition = new Vector2(ocNode.startPosition.x - 70, -640);
                    
                    Text txtVa = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                    txtVa.tag = "octave shift";
                    txtVa.text = "vb";
                    txtVa.fontSize = 30;
                    txtVa.fontStyle = FontStyle.BoldAndItalic;
                    txtVa.color = Color.black;

                    txtVa.transform.SetParent(GameObject.Find("scrollContent").transform);
                    RectTransform txtVaTrans = txtVa.GetComponent<RectTransform>();
                    txtVaTrans.anchorMin = new Vector2(0, 1f);
                    txtVaTrans.anchorMax = new Vector2(0, 1f);
                    txtVaTrans.localScale = new Vector3(1f, 1f, 1f);
                    txtVa.transform.localPosition = new Vector2(ocNode.startPosition.x - 18, -630);
                }
                else
                {
                    Text txtOc = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                    txtOc.tag = "octave shift";
                    txtOc.text = "8";
                    txtOc.fontSize = 60;
                    txtOc.fontStyle = FontStyle.BoldAndItalic;
                    txtOc.color = Color.black;

                    txtOc.transform.SetParent(GameObject.Find("scrollContent").transform);
                    RectTransform txtOcTrans = txtOc.GetComponent<RectTransform>();
                    txtOcTrans.anchorMin = new Vector2(0, 1f);
                    txtOcTrans.anchorMax = new Vector2(0, 1f);
                    txtOcTrans.localScale = new Vector3(1f, 1f, 1f);
                    txtOc.transform.localPosition = new Vector2(ocNode.startPosition.x - 70, 170);
                    
                    Text txtVa = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                    txtVa.tag = "octave shift";
                    txtVa.text = "va";
                    txtVa.fontSize = 30;
                    txtVa.fontStyle = FontStyle.BoldAndItalic;
                    txtVa.color = Color.black;

                    txtVa.transform.SetParent(GameObject.Find("scrollContent").transform);
                    RectTransform txtVaTrans = txtVa.GetComponent<RectTransform>();
                    txtVaTrans.anchorMin = new Vector2(0, 1f);
                    txtVaTrans.anchorMax = new Vector2(0, 1f);
                    txtVaTrans.localScale = new Vector3(1f, 1f, 1f);
                    txtVa.transform.localPosition = new Vector2(ocNode.startPosition.x - 18, 150);
                }
            }
        }

        //Code Description: Add slur to note or notes
        private void ProcSlurList(StaveDrawInfo info)
        {
            // Draws one curve for each slur that received a stop note. Each end moves 7 outward,
            // then 10 up or down by its slurPosition, and an upward end on an up-stem note is
            // raised 2.5 line intervals. The bulge direction comes from the stop note, because its
            // check runs last and overwrites add_y.
            foreach (List<Note> slur in slurList)
            {
                if (slur.Count < 2)
                {
                    continue;
                }

                Vector3 startPos = slur[0].drawObj.transform.localPosition;
                Vector3 stopPos = slur[1].drawObj.transform.localPosition;

                startPos.x -= 7.0f;
                stopPos.x += 7.0f;

                float width = stopPos.x - startPos.x;
                float start_add_y = 0;
                float stop_add_y = 0;

                float add_y;
                if (slur[0].slurPosition == Note.SLUR_POSITION.UP)
                {
                    add_y = 10;
                    start_add_y += 10;
                    if (slur[0].stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        startPos.y = startPos.y + 2.5f * info._lineInterval;
                    }
                }
                else
                {
                    add_y = -10;
                    start_add_y -= 10;
                }

                if (slur[1].slurPosition == Note.SLUR_POSITION.UP)
                {
                    if (slur[1].stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stopPos.y = stopPos.y + 2.5f * info._lineInterval;
                    }
                    add_y = 10;
                    stop_add_y += 10;
                }
                else
                {
                    add_y = -10;
                    stop_add_y -= 10;
                }
                // The four points are ordered start, start control, stop, stop control. The
                // controls sit a seventh of the span inward and 10 further out; for example, a
                // span of 210 puts them 30 inside each end.
                List<Vector3> slurPoints = new List<Vector3>();
                slurPoints.Add(new Vector3(startPos.x + 5, startPos.y + start_add_y, startPos.z));
                slurPoints.Add(new Vector3(startPos.x + 5 + width / 7, startPos.y + start_add_y + add_y, startPos.z));

                slurPoints.Add(new Vector3(stopPos.x - 5, stopPos.y + stop_add_y, stopPos.z));
                slurPoints.Add(new Vector3(stopPos.x - 5 - width / 7, stopPos.y + stop_add_y + add_y, stopPos.z));

                LineUtils.Curve(_canvas, "tie", slurPoints, Color.black, 1.0f);
            }
        }

        //Code Description: Add tie between two notes
        private void ProcTieList(StaveDrawInfo info)
        {
            // Draws one curve for each node with both ends. add_y is a reference height for the
            // start note's staff: a lone note at or above it gets a tie offset one line interval
            // up, otherwise one interval down.
            for(int i = 0;i<tieList.Count;i++)
            {
                tieListNode tNode = tieList[i];
                if (tNode.tieNodes.Count < 2)
                {
                    continue;
                }

                Vector3 startPos = tNode.tieNodes[0].drawObj.GetComponent<RectTransform>().localPosition;
                Vector3 stopPos = tNode.tieNodes[1].drawObj.GetComponent<RectTransform>().localPosition;

                float width = stopPos.x - startPos.x;
                float add_y = 0;
                if(tNode.tieNodes[0].staff.Equals("1"))
                {
                    if(clefs[0].sign.Equals("G"))
                    {
                        add_y = -5 * info._lineInterval;
                    }
                    else if(clefs[0].sign.Equals("F"))
                    {
                        add_y = 1 * info._lineInterval;
                    }
                    add_y += info._lineInterval;
                }
                else if(tNode.tieNodes[0].staff.Equals("2"))
                {
                    if (clefs[1].sign.Equals("G"))
                    {
                        add_y = -5 * info._lineInterval;
                    }
                    else if (clefs[1].sign.Equals("F"))
                    {
                        add_y = 1 * info._lineInterval;
                    }
                    add_y -= 5 * info._lineInterval;
                    add_y -= info._staveInterval + 4 * info._lineInterval;
                }

                // Example: staff 1 with a G clef gives -5L + L + 2L = -2L, the height
                // CalNoteYPosition returns for B in octave 4 without a shift. Staff 2 with an F
                // clef gives L - 5L - (staveInterval + 4L) + 2L, the height it returns there for D
                // in octave 3.
                add_y += 2 * info._lineInterval;

                float offset = 0;
                float extraYOffset = 0;
                int totalNote = tNode.totalNotes;
                // In a tied chord, position 1 curves down and the last position curves up. For two
                // notes that covers both; inner notes of larger chords fall back to the height
                // test.
                if (totalNote > 1)
                {
                    if(totalNote == 2)
                    {
                        if(tNode.chordPos == 1)
                        {
                            offset = -info._lineInterval;
                            extraYOffset = offset - 10;
                        }
                        else
                        {
                            offset = info._lineInterval;
                            extraYOffset = offset + 10;
                        }
                    }
                    else
                    {
                        if (tNode.chordPos == 1)
                        {
                            offset = -info._lineInterval;
                            extraYOffset = offset - 10;
                        }
                        else if (tNode.chordPos == totalNote)
                        {
                            offset = info._lineInterval;
                            extraYOffset = offset + 10;
                        }
                        else
                        {
                            float middleNoteYPos = CalNoteYPosition(tNode.tieNodes[0], info);
                            if (middleNoteYPos >= add_y)
                            {
                                offset = info._lineInterval;
                                extraYOffset = offset + 10;
                            }
                            else
                            {
                                offset = -info._lineInterval;
                                extraYOffset = offset - 10;
                            }
                        }
                    }
                }
                else
                {
                    float noteYPos = CalNoteYPosition(tNode.tieNodes[0], info);
                    if (noteYPos >= add_y)
                    {
                        offset = info._lineInterval;
                        extraYOffset = offset + 10;
                    }
                    else
                    {
                        offset = -info._lineInterval;
                        extraYOffset = offset - 10;
                    }
                }


                // Both ends use the start note's y, so the curve is level. extraYOffset pushes the
                // control points 10 beyond offset in the same direction.
                List<Vector3> tiePoints = new List<Vector3>();
                tiePoints.Add(new Vector3(startPos.x + 5, startPos.y + offset, startPos.z));
                tiePoints.Add(new Vector3(startPos.x + 5 + width / 7, startPos.y + offset + extraYOffset, startPos.z));

                tiePoints.Add(new Vector3(stopPos.x - 5, startPos.y + offset, stopPos.z));
                tiePoints.Add(new Vector3(stopPos.x - 5 - width / 7, startPos.y + offset + extraYOffset, stopPos.z));

                LineUtils.Curve(_canvas, "tie", tiePoints, Color.black, 1.0f);
            }
        }

        //Code Description: 绘制一个分节
        float DrawMeasure(int MeasureId, StaveDrawInfo info, Vector3 pos)
        {
            // Places the measure's notes left to right from pos and returns the x where the next
            // measure starts. It then groups beamed notes into beamsList and draws the beams.
            Measure measure = _measureList[MeasureId];
            Vector3 notePos = pos;
            // In multi-line mode notes start one beat after pos; this is the extra beat per
            // measure that DrawBarLine counts when spacing barlines.
            if (!isSingleLineMode)
            {
                notePos = new Vector3(pos.x + noteLengthInSystem * 1f, pos.y, info.startPos.z);
            }

            Vector3 startPos = notePos;
            List<Note> chordList = new List<Note>();
            List<Note> noteList = measure.GetNoteList();

            beamsList.Clear();


            //对于动态文字的添加
            if(measure.dynamicStr != "")
            {
                // 添加在小节前面
                float dynaYPos = notePos.y - 4 * info._lineInterval - info._staveInterval / 2;
                // The dynamic text goes 4 line intervals and half a stave interval below the note
                // row, dropped by half its own height, and 50 left of the first note. In the first
                // measure it aligns instead with the time-signature text named txtBeat when that
                // exists.
                Text txtDyna = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                txtDyna.text = measure.dynamicStr;
                txtDyna.fontSize = 64;
                txtDyna.fontStyle = FontStyle.BoldAndItalic;
                txtDyna.color = Color.black;

                txtDyna.transform.SetParent(GameObject.Find("scrollContent").transform);
                txtDyna.tag = "DynaStringTextTag";
                RectTransform dynaTrans = txtDyna.GetComponent<RectTransform>();
                dynaTrans.anchorMin = new Vector2(0, 1f);
                dynaTrans.anchorMax = new Vector2(0, 1f);
                dynaTrans.localScale = new Vector3(1f, 1f, 1f);

                float dynamicsXPos = notePos.x;

                if (measure == _measureList[0])
                {
                    GameObject txtBeatObject = GameObject.Find("txtBeat");
                    if (txtBeatObject != null)
                        dynamicsXPos = txtBeatObject.gameObject.transform.localPosition.x;
                    else
                        dynamicsXPos -= 50;
                }
                else
                    dynamicsXPos -= 50;
                
                txtDyna.transform.localPosition = new Vector2(dynamicsXPos, dynaYPos - txtDyna.rectTransform.rect.height /2); 
                
            }


            for (int j = 0; j < noteList.Count; j++)
            {
                // Reaching backupID moves x back to the first note's position, so the notes from
                // there on are laid over the earlier ones.
                if (j == measure.backupID)
                    notePos = startPos;
                float noteScale = DrawNote(notePos, noteList[j], info);
                // A note followed by a chord note advances 0, so a whole chord advances once, by
                // its last note's width. When the chord ends (the next note is not a chord, or the
                // list ends), its collected notes, including the first note reached through
                // prevNote, go to ProcChordList.
                if(noteList[j].isChord)
                {
                    //这里是针对和弦的第一个音符加入到chordList队列中
                    if (!noteList[j].prevNote.isChord)
                        chordList.Add(noteList[j].prevNote);

                    chordList.Add(noteList[j]);
                    if (j + 1 < noteList.Count)
                    {
                        if (!noteList[j + 1].isChord)
                        {
                            ProcChordList(chordList, info);
                            chordList.Clear();
                        }
                        else
                            noteScale = 0;
                    }
                    else
                    {
                        ProcChordList(chordList, info);
                        chordList.Clear();
                    }
                }
                else
                {
                    if (j + 1 < noteList.Count)
                    {
                        if (noteList[j + 1].isChord)
                        {
                            noteScale = 0;
                        }
                    }
                }
                notePos.x += noteScale;
            }

            //对beam进行分析
            int total = 0;
            // count is the beam level being filled (1 = primary). It stays 1 between groups, so
            // begin, continue and end are read from each note's first beam type; total indexes the
            // current group.
            int count = 1;
            foreach (Note note in noteList)
            {
                if (note.hasBeam)
                {
                    //如果是一类音符的开始
                    if (note.beamTypeList[count-1].Equals("begin"))
                    {
                        beamsList.Add(new List<BeamInfo>());
                        beamsList[total].Add(new BeamInfo());

                        beamsList[total][count-1].noteList = new List<Note>();
                        beamsList[total][count-1].noteList.Add(note);
                        beamsList[total][count-1].number = 1;
                        
                    }
                    else if(note.beamTypeList[count-1].Equals("end"))
                    {
                        // At the end of a group, builds higher levels from the notes of the level
                        // below. A note with a begin or hook at the next level opens that level
                        // when the group has fewer levels, and other notes with that level join
                        // it. Building stops at the first level that no note reaches.
                        beamsList[total][count-1].noteList.Add(note);
                        bool flag = true;
                        while (flag)
                        {
                            count++;
                            flag = false;
                            foreach (Note item in beamsList[total][count-2].noteList)
                            {
                                if (item.beamNumberList.Count < count)
                                    continue;
                                if ((item.beamTypeList[count-1].Equals("begin") || item.beamTypeList[count-1].Equals("forward hook") || item.beamTypeList[count-1].Equals("backward hook")) && beamsList[total].Count < count)
                                {
                                    beamsList[total].Add(new BeamInfo());
                                    beamsList[total][count-1].noteList = new List<Note>();
                                    beamsList[total][count-1].noteList.Add(item);
                                }
                                else
                                {
                                    beamsList[total][count-1].noteList.Add(item);
                                }
                                flag = true;
                            }
                        }
                        count = 1;

                        total++;
                    }
                    else
                    {
                        beamsList[total][count-1].noteList.Add(note);
                    }     
                }
            }

            // Beams are drawn once per measure, after every note of the measure has its drawObj.
            ProcBeamList(info);
            return notePos.x;
        }

        //Code Description: 统一处理一列beam
        private void ProcBeamList(StaveDrawInfo info)
        {
            // Draws each group's primary beam as a line fitted through two stem tips, then each
            // higher level as pieces offset 10 toward the notes. beamPoints is cleared for every
            // level, so a level that adds no points draws nothing.
            List<Vector3> beamPoints = new List<Vector3>();
            foreach(List<BeamInfo> items in beamsList)
            {
                int number = 0;
                foreach (BeamInfo beam in items)
                {
                    int all = beam.noteList.Count;
                    float beam_y = 0;
                    if (beam.number == 1)
                    {
                        NoteControl noteControl1 = beam.noteList[0].drawObj.GetComponent<NoteControl>();
                        int firstindex = 0;
                        int secondindex = 1;
                        int stemSign;
                        // stemSign makes the comparisons pick the highest notes for up stems and
                        // the lowest for down stems. firstindex ends at the most extreme note and
                        // secondindex at the next one; they are then swapped into left-to-right
                        // order.
                        if (beam.noteList[0].stem.GetDirection() == STEM_DIRECTION.UP)
                        {
                            stemSign = 1;
                        }
                        else
                        {
                            stemSign = -1;
                        }
                        if (beam.noteList[1].drawObj.transform.localPosition.y * stemSign > beam.noteList[0].drawObj.transform.localPosition.y * stemSign)
                        {
                            secondindex = 0;
                            firstindex = 1;
                        }
                        for (int j = 2; j < all; j++)
                        {
                            if (beam.noteList[j].drawObj.transform.localPosition.y * stemSign > beam.noteList[firstindex].drawObj.transform.localPosition.y * stemSign)
                            {
                                secondindex = firstindex;
                                firstindex = j;
                            }
                            else if (beam.noteList[j].drawObj.transform.localPosition.y * stemSign > beam.noteList[secondindex].drawObj.transform.localPosition.y * stemSign)
                            {
                                secondindex = j;
                            }
                        }
                        if (firstindex > secondindex)
                        {
                            int t = secondindex;
                            secondindex = firstindex;
                            firstindex = t;
                        }

                        Vector3 firstStemStartPos = beam.noteList[firstindex].drawObj.transform.localPosition;
                        firstStemStartPos += noteControl1.GetStemPointOffset(beam.noteList[firstindex]);

                        Vector3 secondStemStartPos = beam.noteList[secondindex].drawObj.transform.localPosition;
                        secondStemStartPos += noteControl1.GetStemPointOffset(beam.noteList[secondindex]);

                        float slopeTemp = (secondStemStartPos.y - firstStemStartPos.y) / (secondStemStartPos.x - firstStemStartPos.x);

                        float yOffset = 0;

                        // While the line is steeper than MaxSlope, the end nearer the notes moves
                        // away from them by an amount that grows by a tenth of a line interval
                        // each pass. Example: L = 20, tips (0,0) and (100,30) with stems up: the
                        // left end rises by 2, 4, 6 and 8 to 20, the slope falls to 0.1, and the
                        // loop stops with yOffset 8.
                        while(Mathf.Abs(slopeTemp) > MaxSlope)
                        {
                            if (beam.noteList[0].stem.GetDirection() == STEM_DIRECTION.UP)
                            {
                                yOffset += info._lineInterval / 10f;
                                if (slopeTemp > 0)
                                {
                                    firstStemStartPos.y = firstStemStartPos.y + yOffset; 
                                }
                                else
                                {
                                    secondStemStartPos.y = secondStemStartPos.y + yOffset;
                                }
                            }
                            else
                            {
                                yOffset -= info._lineInterval / 10f;
                                if (slopeTemp < 0)
                                {
                                    firstStemStartPos.y = firstStemStartPos.y + yOffset;
                                }
                                else
                                {
                                    secondStemStartPos.y = secondStemStartPos.y + yOffset;
                                }
                            }
                            slopeTemp = (secondStemStartPos.y - firstStemStartPos.y) / (secondStemStartPos.x - firstStemStartPos.x);
                        }

                        beam.slope = slopeTemp;

                        // beam_y offsets the outer points of the drawn beam; in the example above
                        // it is -1 + 8 = 7 for up stems.
                        if (beam.noteList[0].stem.GetDirection() == STEM_DIRECTION.UP)
                            beam_y = -0.05f * info._lineInterval + yOffset;
                        else
                            beam_y = 0.05f * info._lineInterval - yOffset;

                        beamPoints.Clear();
                        beam.crossPointList = new List<Vector3>();
                        // Each note's stem tip is projected vertically onto the fitted line. A tip
                        // more than 5 away gets its stem scaled by 0.9 + distance / (3L), for
                        // example 1.15 for a distance of 15 with L = 20. The crossing points are
                        // kept for the higher levels.
                        for(int i = 0;i<all;i++)
                        {
                            Vector3 notePosCopy = beam.noteList[i].drawObj.transform.localPosition;

                            NoteControl noteControl = beam.noteList[i].drawObj.GetComponent<NoteControl>();

                            notePosCopy += noteControl.GetStemPointOffset(beam.noteList[i]);

                            beamPoints.Add(GetCrossPoint(notePosCopy,
                                                        new Vector3(notePosCopy.x, notePosCopy.y + 20),
                                                        firstStemStartPos,
                                                        secondStemStartPos));

                            Vector3 adjustPoint = beamPoints[beamPoints.Count - 1];
                            if (Mathf.Abs(adjustPoint.y - notePosCopy.y) > 5.0f)
                            {
                                if (beam.noteList[i].stem.GetDirection() == STEM_DIRECTION.UP)
                                {
                                    
                                    Vector3 stemScale = noteControl.stemUp.transform.localScale;
                                    noteControl.stemUp.transform.localScale =
                                        new Vector3(stemScale.x,
                                                    stemScale.y * (0.9f + Mathf.Abs(adjustPoint.y - notePosCopy.y) / (3 * info._lineInterval)),
                                                    stemScale.z);
                                }
                                else
                                {
                                    Vector3 stemScale = noteControl.stemDown.transform.localScale;
                                    noteControl.stemDown.transform.localScale =
                                        new Vector3(stemScale.x,
                                                    stemScale.y * (0.9f + Mathf.Abs(adjustPoint.y - notePosCopy.y) / (3 * info._lineInterval)),
                                                    stemScale.z);
                                }
                            }
                            beam.crossPointList.Add(beamPoints[i]);
                        }


                        // The beamed notes are then redrawn through SetNoteAppearance with its
                        // fifth flag set to true; DrawNote passes false there.
                        foreach (Note note in beam.noteList)
                        {
                            NoteControl noteControl = note.drawObj.GetComponent<NoteControl>();
                            noteControl.SetNoteAppearance(note, fifth, false, false, true, noStave);
                        }
                    }
                    else
                    {
                        beamPoints.Clear();
                        // A one-note level is a hook and gets no points. Otherwise each begin and
                        // end at this level takes the note's primary crossing point moved 10
                        // toward the notes, so the points come in begin/end pairs.
                        if (all == 1)
                        {

                        }
                        else
                        {
                            for (int i = 0; i < all; i++)
                            {
                                if (beam.noteList[i].beamTypeList[number].Equals("begin"))
                                {
                                    Vector3 startP = items[0].crossPointList[items[0].noteList.IndexOf(beam.noteList[i])];
                                    if (beam.noteList[0].stem.GetDirection() == STEM_DIRECTION.UP)
                                    {
                                        startP.y = startP.y - 10f;
                                    }
                                    else
                                    {
                                        startP.y = startP.y + 10f;
                                    }
                                    beamPoints.Add(startP);
                                }
                                else if (beam.noteList[i].beamTypeList[number].Equals("end"))
                                {
                                    Vector3 stopP = items[0].crossPointList[items[0].noteList.IndexOf(beam.noteList[i])];
                                    if (beam.noteList[0].stem.GetDirection() == STEM_DIRECTION.UP)
                                    {
                                        stopP.y = stopP.y - 10f;
                                    }
                                    else
                                    {
                                        stopP.y = stopP.y + 10f;
                                    }
                                    beamPoints.Add(stopP);
                                }
                            }
                        }
                    }
                    List<Vector3> singleBeamPoints = new List<Vector3>();
                    // The primary level joins every neighbouring pair of points, while higher
                    // levels step by 2 to join each begin with its end. beam_y is still 0 for
                    // higher levels, so their outer points coincide with the ends.
                    for (int i = 0; i < beamPoints.Count - 1; i += number == 0 ? 1 : 2)
                    {
                        singleBeamPoints.Clear();
                        singleBeamPoints.Add(new Vector3(beamPoints[i].x, beamPoints[i].y + beam_y, beamPoints[i].z));
                        singleBeamPoints.Add(beamPoints[i]);
                        singleBeamPoints.Add(beamPoints[i + 1]);
                        singleBeamPoints.Add(new Vector3(beamPoints[i + 1].x, beamPoints[i + 1].y + beam_y, beamPoints[i + 1].z));
                        List<float> widths = new List<float>();
                        widths.Add(1.5f);
                        widths.Add(10);
                        widths.Add(1.5f);
                        LineUtils.MultiLine(_canvas, "beam", singleBeamPoints, Color.black, widths);
                    }
                    number++;
                }
            }
        }

        //Code Description: Draw a single note
        float DrawNote(Vector3 position, Note note, StaveDrawInfo info)
        {
            // Instantiates a note prefab at position plus the head height, then sets dots, ledger
            // lines, lyric and direction words, and stores the object in note.drawObj. It returns
            // how far x advances: the note's beats times noteLengthInSystem.
            float height = CalNoteYPosition(note, info); //符头y方向偏移位置

            float offset = 0;

            GameObject noteIns;

            // Assumes measure numbers run consecutively from the first listed measure: a list
            // starting at measure 5 maps a note in measure 7 to index 2.
            int measureIdx = note.measureNumber - _measureList[0].MeasureNumber;
            Measure parentMeasure = _measureList[measureIdx];

            // Every note and rest uses prefab index 3; its look is set through
            // NoteControl.SetNoteAppearance.
            noteIns = Object.Instantiate(_notePrefabs[3], position, Quaternion.identity);
            noteIns.transform.SetParent(GameObject.Find("scrollContent").transform);


            NoteControl noteControl = noteIns.GetComponent<NoteControl>();
            bool hideRest = false;
            if (note.isRest)
            {
                if (!note.needPrintObject)
                    hideRest = true;
            }
            noteControl.SetNoteAppearance(note, fifth, hideRest, false, false, noStave);

            RectTransform noteTransRect = noteIns.GetComponent<RectTransform>();
            noteTransRect.pivot = new Vector2(0.5f, 0.5f);
            noteTransRect.anchorMin = new Vector2(0, 1f);
            noteTransRect.anchorMax = new Vector2(0, 1f);



            // Whole rests shift right by 1.25 beats in 3-beat pieces and by 1.5 beats otherwise,
            // and half rests by 0.75 beats; other notes stay at position.
            if (note.isRest && note.type.Equals("whole"))
            {
                // 细节参考音符头占用位置
                if (_score.GetFirstMeasureBeats() == 3)
                {
                    offset = noteLengthInSystem * 1.25f;
                }
                else
                {
                    offset = noteLengthInSystem * 1.5f;
                }
            }
            else if (note.isRest && note.type.Equals("half"))
            {
                offset = noteLengthInSystem * 0.75f;
            }

            noteIns.transform.localPosition = new Vector3(position.x + offset, position.y + height, position.z - 10);

            note.drawObj = noteIns;
            if(note.hasDot)
            {
                // The dot choice depends on whether the truncated head height is a whole multiple
                // of the line interval: with L = 20, -100 gives SetDot(1) and -90 gives SetDot(0).
                int noteYPos = (int)height;
                if(noteYPos % info._lineInterval == 0)
                    noteControl.SetDot(1);
                else
                    noteControl.SetDot(0);
            }

            //画附加线

            if(!note.isRest && !noStave)
            {
                float scale = 1.05f;
                if (note.type == "whole")
                    scale = 1.18f;
                // For staff 1, heights of one line interval or more get ledger lines at L, 2L and
                // so on while the height stays at or above them; heights of -5L or less get lines
                // at -5L, -6L and so on. Example with L = 20: a height of 45 draws lines at +20
                // and +40, and a height of -120 draws them at -100 and -120.
                if(note.staff.Equals("1"))
                {
                    float h = (int)height;
                    float xPos = position.x;
                    float additionalLineBasePos = info._lineInterval;
                    // Chord notes put their ledger lines at the x of the chord's first note, found
                    // by following prevNote back to the note without isChord.
                    if(note.isChord)
                    {
                        Note additionalNote = note.prevNote;
                        while(additionalNote.isChord)
                        {
                            additionalNote = additionalNote.prevNote;
                        }
                        xPos = additionalNote.drawObj.transform.localPosition.x;
                    }

                    if (h >= info._lineInterval)
                    {
                        while (h >= info._lineInterval)
                        {
                            List<Vector3> additionalLinePos = new List<Vector3>();
                            additionalLinePos.Add(new Vector3(xPos - scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            additionalLinePos.Add(new Vector3(xPos + scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            LineUtils.Line(_canvas, "AddLine", additionalLinePos, Color.black, info._lineWidth);
                            h -= info._lineInterval;
                            additionalLineBasePos += info._lineInterval;
                        }
                    }
                    else if (h <= -5 * info._lineInterval)
                    {
                        additionalLineBasePos = -5 * info._lineInterval;
                        while (h <= -5 * info._lineInterval)
                        {
                            List<Vector3> additionalLinePos = new List<Vector3>();
                            additionalLinePos.Add(new Vector3(xPos - scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            additionalLinePos.Add(new Vector3(xPos + scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            LineUtils.Line(_canvas, "AddLine", additionalLinePos, Color.black, info._lineWidth);
                            h += info._lineInterval;
                            additionalLineBasePos -= info._lineInterval;
                        }
                    }
                }

                else if (note.staff.Equals("2"))
                {
                    // Staff 2 works the same way with the limits moved down by the stave interval:
                    // lines from -S-3L upward and from -S-9L downward.
                    float h = (int)height;
                    float x = position.x;
                    float additionalLineBasePos = -info._staveInterval - 3 * info._lineInterval;
                    if(note.isChord)
                    {
                        Note additionalNote = note.prevNote;
                        for(;
                            additionalNote.isChord;
                            additionalNote = additionalNote.prevNote)
                        {

                        }
                        x = additionalNote.drawObj.transform.localPosition.x;
                    }

                    if (h >= -info._staveInterval - 3 * info._lineInterval)
                    {
                        while (h >= -info._staveInterval - 3 * info._lineInterval)
                        {
                            List<Vector3> additionalLinePos = new List<Vector3>();
                            additionalLinePos.Add(new Vector3(x - scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            additionalLinePos.Add(new Vector3(x + scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            LineUtils.Line(_canvas, "AddLine", additionalLinePos, Color.black, info._lineWidth);
                            h -= info._lineInterval;
                            additionalLineBasePos += info._lineInterval;
                        }
                    }
                    else if (h <= -info._staveInterval - 9*info._lineInterval)
                    {
                        additionalLineBasePos = -info._staveInterval - 9 * info._lineInterval;
                        while (h <= -info._staveInterval - 9 * info._lineInterval)
                        {
                            List<Vector3> additionalLinePos = new List<Vector3>();
                            additionalLinePos.Add(new Vector3(x - scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            additionalLinePos.Add(new Vector3(x + scale * info._lineInterval, position.y + additionalLineBasePos, 0));
                            LineUtils.Line(_canvas, "AddLine", additionalLinePos, Color.black, info._lineWidth);
                            h += info._lineInterval;
                            additionalLineBasePos -= info._lineInterval;
                        }
                    }
                }

            }

            //处理歌词
            float lyricYpos = 0;
            // Lyrics sit 5 line intervals plus a stave interval below the note row, raised by half
            // the font size and shifted left by a third of it (integer division); size 40 gives
            // +20 and -13. Without staves the text is larger and is lowered 20 under down-stem
            // notes.
            if (note.hasLyric)
            {
                note.lyricObj = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                note.lyricObj.tag = "LyricTextTag";
                note.lyricObj.transform.SetParent(GameObject.Find("scrollContent").transform);
                if(noStave)
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.DOWN)
                        lyricYpos -= 20;
                }
                note.lyricObj.text = note.lyricText;
                if(noStave)
                {
                    note.lyricObj.fontSize = 60;
                    note.lyricObj.color = new Color32(142, 124, 114, 255);
                }
                else
                {
                    note.lyricObj.fontSize = 40;
                    note.lyricObj.color = new Color32(60, 60, 60, 255);
                }
                lyricYpos += position.y - info._lineInterval * 5 - info._staveInterval + note.lyricObj.fontSize / 2;
                note.lyricObj.transform.localPosition = new Vector3(position.x - note.lyricObj.fontSize / 3, lyricYpos, position.z - 10);
            }

            //处理方向记号中的文字
            float dirTextHeight = 0f;
            // Only "words" directions whose noteIndex matches this note are drawn. Staff 2 text
            // goes 7 line intervals plus the stave gaps below, text on an F-clef staff goes 3
            // intervals below, and other text goes 2.5 above; several texts on one note stack
            // upward by 1.2 intervals each.
            if(parentMeasure.directionList.Count > 0)
            {
                foreach(DirectionInfo dirInfo in parentMeasure.directionList)
                {
                    if(dirInfo.noteIndex == note.noteIdInMeasure)
                    {
                        float xPos_DirTxt = position.x;
                        if (dirInfo.type.Equals("words"))
                        {
                            float yPos_DirTxt;
                            if(dirInfo.staff == 2)
                            {
                                yPos_DirTxt = position.y - (7.0f * info._lineInterval + info._staveInterval * (info._staveCnt - 1));
                            }
                            else if(_score.GetClefInfo()[dirInfo.staff - 1].sign == "F")
                            {
                                yPos_DirTxt = position.y - 3.0f * info._lineInterval;
                            }
                            else
                            {
                                yPos_DirTxt = position.y + 2.5f * info._lineInterval;
                            }
                            if (note.stem.GetDirection() != STEM_DIRECTION.UP)
                            {
                                xPos_DirTxt -= 10;
                            }
                            else
                            {
                                xPos_DirTxt += 10;
                            }

                            if (yPos_DirTxt + 10 >= noteIns.transform.localPosition.y && dirInfo.staff == 2)
                            {
                                xPos_DirTxt -= 60;
                            }
                            // Longer texts move left by (length - 2) * (L + 4) and up by half an
                            // interval; a 5-character text with L = 20 moves 72 left.
                            if(dirInfo.words.Length >= 2)
                            {
                                xPos_DirTxt -= (dirInfo.words.Length - 2) * (info._lineInterval + 4);
                                yPos_DirTxt += 0.5f * info._lineInterval;
                            }

                            Text txtDir = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                            txtDir.name = "txtDir";
                            txtDir.text = dirInfo.words;
                            txtDir.fontSize = (int)(info._lineInterval + 4);
                            txtDir.color = Color.black;

                            txtDir.transform.SetParent(GameObject.Find("scrollContent").transform);
                            txtDir.tag = "DirectionTextTag";
                            RectTransform dirTextTrans = txtDir.GetComponent<RectTransform>();
                            dirTextTrans.anchorMin = new Vector2(0, 1f);
                            dirTextTrans.anchorMax = new Vector2(0, 1f);
                            dirTextTrans.pivot = new Vector2(0, 1f);
                            dirTextTrans.localScale = new Vector3(1f, 1f, 1f);
                            txtDir.transform.localPosition = new Vector3(xPos_DirTxt, yPos_DirTxt + dirTextHeight, 1f);
                            dirTextHeight += 1.2f * info._lineInterval;
                        }
                    }
                }
            }

            return noteLengthInSystem * _getNoteScale(note);
        }

        //Code Description: 处理与和弦相关的系谱输入（包括display位置调整）
        void ProcChordList(List<Note> chordList, StaveDrawInfo info)
        {
            // Spreads clustered chord heads sideways around the first note's x. Neighbours less
            // than one line interval apart in y, such as notes a step apart (half an interval),
            // form a cluster; offset is the first head's rect width minus 12.
            int total = chordList.Count;
            int count = 1;
            int id = 0;
            Vector3 notePosCopy = chordList[0].drawObj.transform.localPosition;
            float offset = chordList[0].drawObj.GetComponent<RectTransform>().rect.width - 12;
            Debug.Log("和弦处理  ***  音符数："+total);
            if(chordList[0].stem.GetDirection() == STEM_DIRECTION.DOWN)
            {
                Debug.Log("符干朝下");
                // The loop stops when only the last note remains unprocessed, so a final single
                // note keeps its position.
                while(id < total)
                {
                    if(total-1 == id)
                    { 
                        break;
                    }
                    count = 1;
                    for(int first_id = id+1; first_id<total; first_id++)
                    {
                        if(chordList[first_id].drawObj.transform.localPosition.y - chordList[first_id-1].drawObj.transform.localPosition.y < info._lineInterval)
                        {
                            count++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    Debug.Log("当前处理和弦数："+count);

                    // Down stems: in an even cluster, even positions stay and odd ones move right;
                    // in an odd cluster, odd positions move left. Example: heights 0, 10 and 20
                    // with L = 20 form one cluster of 3, and the middle head moves left by offset.
                    // The heads on the left column are redrawn with the fourth SetNoteAppearance
                    // argument true.
                    bool even = false;
                    if(count %2 ==0)
                    {
                        even = true;
                    }
                    Debug.Log("音符基准位置："+notePosCopy.x);
                    for(int i = 0; i<count; i++)
                    {
                        Vector3 temp = chordList[id+i].drawObj.transform.localPosition;
                        Debug.Log("当前处理音符id："+(id+i)+"取模："+(i%2));
                        if(even == true)
                        {
                            if(i%2 == 0)
                            {
                                Debug.Log("奇数音符在基准位置："+(notePosCopy.x - offset));
                                chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x,temp.y,temp.z);
                                NoteControl noteCon = chordList[id+i].drawObj.GetComponent<NoteControl>();
                                noteCon.SetNoteAppearance(chordList[id+i], fifth, false, true, false, noStave);

                            }
                            else
                            {
                                Debug.Log("偶数音符右移：" + notePosCopy.x);
                                chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x + offset, temp.y, temp.z);
                                NoteControl noteCon = chordList[id + i].drawObj.GetComponent<NoteControl>();
                                noteCon.SetNoteAppearance(chordList[id + i], fifth, false, false, false, noStave);
                            }
                        }
                        else
                        {
                            if(i%2 == 1)
                            {
                                Debug.Log("偶数音符左移：" +(notePosCopy.x - offset));
                                chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x - offset, temp.y, temp.z);
                                NoteControl noteCon = chordList[id+i].drawObj.GetComponent<NoteControl>();
                                noteCon.SetNoteAppearance(chordList[id+i], fifth, false, true, false, noStave);
                            }
                            else
                            {
                                Debug.Log("奇数音符在基准位置："+notePosCopy.x);
                                chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x,temp.y,temp.z);
                                NoteControl noteCon = chordList[id+i].drawObj.GetComponent<NoteControl>();
                                noteCon.SetNoteAppearance(chordList[id+i], fifth, false, false, false, noStave);
                            }
                        }
                    }
                    id = id + count;
                    Debug.Log("已处理和弦数："+id);
                }
            }
            else
            {
                Debug.Log("符干朝上");
                // Up stems: every odd position in a cluster moves right by offset, whatever the
                // cluster size, and those heads get the fourth argument true.
                while(id < total)
                {
                    if(total -1 == id)
                    {
                        break;
                    }
                    count = 1;
                    for (int first_id = id+1; first_id < total; first_id++)
                    {
                        if(chordList[first_id].drawObj.transform.localPosition.y - chordList[first_id-1].drawObj.transform.localPosition.y < info._lineInterval)
                        {
                            count++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    Debug.Log("当前处理和弦数：" + count);
                    Debug.Log("音符基准位置：" + notePosCopy.x);
                    for(int i = 0; i<count; i++)
                    {
                        Vector3 temp = chordList[id+i].drawObj.transform.localPosition;
                        Debug.Log("当前处理音符id：" + (id+i)+ "取模：" + (i%2));
                        if(i%2 == 1)
                        {
                            Debug.Log("偶数音符右移：" + (notePosCopy.x - offset));
                            chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x + offset, temp.y, temp.z);
                            NoteControl noteCon = chordList[id + i].drawObj.GetComponent<NoteControl>();
                            noteCon.SetNoteAppearance(chordList[id + i], fifth, false, true, false, noStave);
                        }
                        else
                        {
                            Debug.Log("奇数音符在基准位置：" + notePosCopy.x);
                            chordList[id+i].drawObj.transform.localPosition = new Vector3(notePosCopy.x, temp.y, temp.z);
                            NoteControl noteCon = chordList[id + i].drawObj.GetComponent<NoteControl>();
                            noteCon.SetNoteAppearance(chordList[id + i], fifth, false, false, false, noStave);
                        }
                    }
                    id = id + count;
                    Debug.Log("已处理和弦数：" + id);
                }
            }
        }

        //Code Description: 绘制前置定界符对应的五线谱
        void DrawBarLine(StaveDrawInfo info, int systemID)
        {
            // Sets noteLengthInSystem for the system and draws its opening barline, each measure's
            // closing barline, and any D.C. and Fine words. It reads beats starting at
            // currentMeasure, which must still be the system's first measure.
            float notesInSystem = 0;
            float xPos = info.startPos.x + _headLength;

            Debug.Log("DrawBarLine Start---systemid["+systemID+"]------>>>");
            for (int i = 0; i < systemMeasuresList[systemID]; i++)
            {
                notesInSystem += measureNotes[currentMeasure + i];
            }

            // Multi-line mode reserves one extra beat per measure for the gap DrawMeasure leaves
            // before the first note. Example: 1600 units for 3 measures of 4 beats give 1600 / (12
            // + 3) ≈ 106.7 per beat, while single-line mode divides by 12 alone.
            if(!isSingleLineMode)
                noteLengthInSystem = lengthForMeasures / (notesInSystem + systemMeasuresList[systemID]);
            else
                noteLengthInSystem = lengthForMeasures / notesInSystem;

            Measure tempMeasure = measuresListInSystem[systemID][0];
            if(tempMeasure == null)
            {
                Debug.Log("get current Measure Faild!");
            }
            
            Debug.Log("Calculate noteLengthInSystem = " + noteLengthInSystem);
            //定界符的绘制
            if (!noStave)
            {
                Debug.Log(tempMeasure.barlineInfo.repeatString);
                // The opening barline is a repeat start only when the system's first measure
                // carries a forward repeat; with no staves, none is drawn.
                if (tempMeasure.barlineInfo.repeatString.Equals("forward"))
                {
                    Debug.Log("barLine: Repeat Forward >>>>>>>>>");
                    new BarLine(BarLineDrawType.RepeatStart, info.startPos, info, _canvas);
                }
                else
                {
                    new BarLine(BarLineDrawType.Normal, info.startPos, info, _canvas);
                }
            }

            if (isSingleLineMode)
                xPos += noteLengthInSystem * 0.75f;

            Debug.Log("Calculate Start Pos x =" + xPos);
            for (int i = 0; i < systemMeasuresList[systemID]; i++)
            {
                // Each barline sits after the measure's beats plus the one-beat gap. Single-line
                // mode starts three quarters of a beat in and adds beats only.
                if (!isSingleLineMode)
                {
                    xPos += (measureNotes[currentMeasure + i] + 1) * noteLengthInSystem;  //小结线位置
                }
                else
                {
                    xPos += (measureNotes[currentMeasure + i]) * noteLengthInSystem;
                }

                tempMeasure = measuresListInSystem[systemID][i];

                string barStyle = tempMeasure.barlineInfo.barStyle;
                Vector3 barLinePos = new Vector3(xPos, info.startPos.y, info.startPos.z);//开始绘制小节线
                // Light-heavy barlines become a repeat end for backward repeats and a final
                // barline for an empty repeat string; other strings draw none. Light-light and
                // light-heavy barlines are drawn even without staves, plain ones only with staves.
                if (barStyle.Equals(BarLineType.Light_heavy))
                {

                    string repeatStr = tempMeasure.barlineInfo.repeatString;
                    if (repeatStr.Equals("backward"))
                    {
                        new BarLine(BarLineDrawType.RepeatEnd, barLinePos, info, _canvas);
                        Debug.Log("Light-Heavy Barline RepeatEnd.***** repeat string :" + repeatStr);
                    }
                    else if(repeatStr.Equals(""))
                    {
                        new BarLine(BarLineDrawType.End, barLinePos, info, _canvas);
                        Debug.Log("Light-Heavy Barline End.***** repeat string :" + repeatStr);
                    }
                }
                else if (barStyle.Equals(BarLineType.Light_light))
                {
                    new BarLine(BarLineDrawType.Segment, barLinePos, info, _canvas);
                    Debug.Log("Light-Light Barline Segment.");
                }
                else
                {
                    if (!noStave)
                    {
                        new BarLine(BarLineDrawType.Normal, barLinePos, info, _canvas);
                    }
                }

                if(tempMeasure.dacapo)
                {
                    foreach(DirectionInfo dirInfo in tempMeasure.directionList)
                    {
                        if(dirInfo.type.Equals("words-D.C"))
                        {
                            Text txtDir = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                            txtDir.name = "txtDir";
                            txtDir.text = dirInfo.words;
                            txtDir.fontSize = (int)(info._lineInterval + 4);
                            txtDir.color = Color.black;

                            txtDir.transform.SetParent(GameObject.Find("scrollContent").transform);
                            RectTransform dirTextTrans = txtDir.GetComponent<RectTransform>();
                            dirTextTrans.anchorMin = new Vector2(0, 1f);
                            dirTextTrans.anchorMax = new Vector2(0, 1f);
                            dirTextTrans.pivot = new Vector2(0, 1f);
                            dirTextTrans.localScale = new Vector3(1f, 1f, 1f);
                            Debug.Log("*** barline pos:" + barLinePos + "\tWords Len:" + dirInfo.words.Length);
                            // The text moves left by half its estimated width (character count
                            // times (L + 4)) and is placed three intervals above the system's
                            // start y.
                            txtDir.transform.localPosition = new Vector3(barLinePos.x - dirInfo.words.Length * (info._lineInterval + 4) / 2,
                                                                         barLinePos.y + info._lineInterval * 3, 1f);
                        }
                    }
                }
                if(tempMeasure.fineMeasure == tempMeasure.MeasureNumber)
                {
                    foreach (DirectionInfo dirInfo in tempMeasure.directionList)
                    {
                        if (dirInfo.type.Equals("words-Fine"))
                        {
                            Text txtDir = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                            txtDir.name = "txtDir";
                            txtDir.text = dirInfo.words;
                            txtDir.fontSize = (int)(info._lineInterval + 4);
                            txtDir.color = Color.black;

                            txtDir.transform.SetParent(GameObject.Find("scrollContent").transform);
                            RectTransform dirTextTrans = txtDir.GetComponent<RectTransform>();
                            dirTextTrans.anchorMin = new Vector2(0, 1f);
                            dirTextTrans.anchorMax = new Vector2(0, 1f);
                            dirTextTrans.pivot = new Vector2(0, 1f);
                            dirTextTrans.localScale = new Vector3(1f, 1f, 1f);
                            Debug.Log("*** barline pos:" + barLinePos + "\tWords Len:" + dirInfo.words.Length);
                            txtDir.transform.localPosition = new Vector3(barLinePos.x - dirInfo.words.Length * (info._lineInterval + 4) / 2,
                                                                         barLinePos.y + info._lineInterval * 3, 1f);
                        }
                    }
                }
            }
            Debug.Log("DrawBarLine End---------<<<<");
        }

        //Code Description: 绘制每一行前段的标记，
        // - 谱表类型: G/F 高音谱/低音谱
        // - 调号：Fifths
        // - 拍号：Beats/BeatType
        // - 多谱表链接
        float DrawStartOfSystem(StaveDrawInfo info, bool firstSystem = false)
        {
            // Draws the clef, the key signature and, on the first system, the time signature for
            // each staff, plus a brace image for multi-staff layouts outside single-line mode. It
            // returns the width left for measures; without staves nothing is drawn and _headLength
            // is not updated.
            float xPosition = 0;
            UnityEngine.UI.Image tempClef = null;

            if (noStave == false) 
            {
                for (int staffId = 0; staffId < staves; staffId++)
                {
                    // x restarts 2 line intervals in for every staff, so _headLength is taken from
                    // the end x of the last staff.
                    xPosition = info.startPos.x + info._lineInterval * 2;
                    if (clefs[staffId].sign.Equals("G"))
                    {
                        tempClef = Object.Instantiate((UnityEngine.UI.Image)GameObject.Find("ImagePrefab").GetComponent("Image"));
                        tempClef.sprite = Resources.Load("Texture/ScoreRes/高音谱号", typeof(Sprite)) as Sprite;
                        tempClef.transform.SetParent(GameObject.Find("scrollContent").transform);

                        RectTransform tempTrans = tempClef.GetComponent<RectTransform>();
                        tempTrans.anchorMin = new Vector2(0.0f, 1.0f);
                        tempTrans.anchorMax = new Vector2(0.0f, 1.0f);

                        tempClef.transform.localScale = new Vector3(2.8f, 2.8f, 1f);
                        // Each lower staff moves down by 4 line intervals plus the stave interval.
                        tempClef.transform.localPosition = new Vector3(xPosition, info.startPos.y  - 2 * info._lineInterval - (info._lineInterval * 4 + info._staveInterval) * staffId, 0);
                        tempClef.color = Color.black;
                    }
                    else if (clefs[staffId].sign.Equals("F"))
                    {
                        tempClef = Object.Instantiate((UnityEngine.UI.Image)GameObject.Find("ImagePrefab").GetComponent("Image"));
                        tempClef.sprite = Resources.Load("Texture/ScoreRes/低音谱号", typeof(Sprite)) as Sprite;
                        tempClef.transform.SetParent(GameObject.Find("scrollContent").transform);

                        RectTransform tempTrans = tempClef.GetComponent<RectTransform>();
                        tempTrans.anchorMin = new Vector2(0.0f, 1.0f);
                        tempTrans.anchorMax = new Vector2(0.0f, 1.0f);

                        tempClef.transform.localScale = new Vector3(3f, 1.32f, 1f);
                        tempClef.transform.localPosition = new Vector3(xPosition, info.startPos.y - 2 * info._lineInterval - (info._lineInterval * 4 + info._staveInterval) * staffId + info._lineInterval * staffId / 2, 0);
                        tempClef.color = Color.black;
                    }

                    if(tempClef!=null)
                        xPosition += tempClef.rectTransform.rect.width * (tempClef.rectTransform.localScale.x + 0.2f);
                    if (fifth != "0")
                    {
                        // The arrays give each accidental's height in half line intervals relative
                        // to the first one; with 7 entries, the key must stay within -7 to 7. Each
                        // accidental moves 15 to the right.
                        int[] keyHalfLines = int.Parse(fifth) > 0 ? new int[] { 0, -3, 1, -2, -5, -1, -4 } : new int[] { 0, 3, -1, 2, -2, 1, -3 }; //调号中每个升降号与第一个相差的半个线间距
                        for (int k = 0; k < Mathf.Abs(int.Parse(fifth)); k++)
                        {
                        switch (int.Parse(fifth) > 0 ? 1 : -1)
                        {
                            case 1:
                                tempClef = Object.Instantiate((UnityEngine.UI.Image)GameObject.Find("ImagePrefab").GetComponent("Image"));
                                tempClef.sprite = Resources.Load("Texture/ScoreRes/升记号", typeof(Sprite)) as Sprite;
                                tempClef.transform.SetParent(GameObject.Find("scrollContent").transform);

                                RectTransform tempTrans = tempClef.GetComponent<RectTransform>();
                                tempTrans.anchorMin = new Vector2(0.0f, 1.0f);
                                tempTrans.anchorMax = new Vector2(0.0f, 1.0f);
                                tempClef.transform.localScale = new Vector3(1f, 1f, 1f);
                                tempClef.transform.localPosition = new Vector3(xPosition, info.startPos.y - info._staveInterval * staffId - info._lineInterval * 5 * staffId + keyHalfLines[k] * info._lineInterval / 2, 0);
                                tempClef.color = Color.black;
                                break;
                            case -1:
                                tempClef = Object.Instantiate((UnityEngine.UI.Image)GameObject.Find("ImagePrefab").GetComponent("Image"));
                                tempClef.sprite = Resources.Load("Texture/ScoreRes/降记号", typeof(Sprite)) as Sprite;
                                tempClef.transform.SetParent(GameObject.Find("scrollContent").transform);

                                tempTrans = tempClef.GetComponent<RectTransform>();
                                tempTrans.anchorMin = new Vector2(0.0f, 1.0f);
                                tempTrans.anchorMax = new Vector2(0.0f, 1.0f);

                                tempClef.transform.localScale = new Vector3(1f, 1f, 1f);
                                tempClef.transform.localPosition = new Vector3(xPosition, info.startPos.y - 15 - 2 * info._lineInterval - (info._lineInterval * 5 + info._staveInterval) * staffId + keyHalfLines[k] * info._lineInterval / 2, 0);
                                tempClef.color = Color.black;
                                break;
                            default:
                                break;
                        }

                        xPosition += 15;
                        }
                    }

                    if (firstSystem) //拍号
                    {
                        Text beatsText = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                        // The name txtBeat lets DrawMeasure align the first measure's dynamics
                        // with this text.
                        beatsText.text = beats.ToString(); 

                        beatsText.transform.SetParent(GameObject.Find("scrollContent").transform);
                        beatsText.fontSize = 88;
                        beatsText.name = "txtBeat";
                        RectTransform beatsTextTrans = beatsText.GetComponent<RectTransform>();
                        beatsTextTrans.anchorMin = new Vector2(0, 1f);
                        beatsTextTrans.anchorMax = new Vector2(0, 1f);
                        beatsTextTrans.localScale = new Vector3(1f, 1f, 1f);

                        beatsText.transform.localPosition = new Vector2(xPosition, info.startPos.y - 3 * info._lineInterval - staffId * (info._lineInterval * 4 + info._staveInterval));

                        Text beatTypeText = Object.Instantiate((Text)GameObject.Find("TextPrefab").GetComponent("Text"));
                        beatTypeText.text = beatType.ToString();

                        beatTypeText.transform.SetParent(GameObject.Find("scrollContent").transform);
                        beatTypeText.fontSize = 88;
                        RectTransform beatTypeTextTrans = beatTypeText.GetComponent<RectTransform>();
                        beatTypeTextTrans.anchorMin = new Vector2(0, 1f);
                        beatTypeTextTrans.anchorMax = new Vector2(0, 1f);
                        beatTypeTextTrans.localScale = new Vector3(1f, 1f, 1f);
                        beatTypeText.transform.localPosition = new Vector2(xPosition, info.startPos.y - 5 * info._lineInterval - staffId * (info._lineInterval * 4 + info._staveInterval));

                        xPosition += 15;
                    }
                }
                //调整这里自动生成大谱表咯
                if (info._staveCnt > 1 && !isSingleLineMode)
                {

                    tempClef = Object.Instantiate((UnityEngine.UI.Image)GameObject.Find("GrandstaffImage").GetComponent("Image"));

                    tempClef.transform.SetParent(GameObject.Find("scrollContent").transform);
                    RectTransform tempTrans = tempClef.GetComponent<RectTransform>();
                    tempTrans.anchorMin = new Vector2(0.0f, 1.0f);
                    tempTrans.anchorMax = new Vector2(0.0f, 1.0f);
                    tempTrans.pivot = new Vector2(0.5f, 1f);

                    tempClef.transform.localPosition = new Vector3(info.startPos.x - 40, info.startPos.y - 5f, 0);
                    tempClef.color = Color.black;
                }

                // Example: a start x of 100 and a final x of 290 give a head length of 200, and
                // with systemLength 1800 the method returns 1600.
                _headLength = xPosition - info.startPos.x + 10;
            }

            return (info.systemLength - _headLength);
        }

        //预先计算每个小节的标准音符数量
        //Code Description: Calculate the notes to be contained in each measure
        void CalEachMeasureNotes()
        {
            // Sums note beats per staff in each measure, skipping chord notes because they share
            // the previous note's time; notes on other staves are ignored. Example: staff 1 with
            // four quarters and staff 2 with one half give max(4, 2) = 4.
            measureNotes = new float[totalMeasures];
            for (int i = 0; i < totalMeasures; i++)
            {
                float staff1Notes = 0;
                float staff2Notes = 0;

                foreach (Note note in _measureList[i].GetNoteList())
                {
                    if (note.isChord)
                        continue;
                    if (note.staff == "1")
                    {
                        staff1Notes += _getNoteScale(note);
                    }
                    else if (note.staff == "2")
                        staff2Notes += _getNoteScale(note);
                }
                measureNotes[i] = Mathf.Max(staff1Notes, staff2Notes);
            }
        }

        //Code Description: 计算下一行的小节数
        int CalMeasuresNextSystem(int startMeasure)
        {
            // Chooses how many measures start at startMeasure. A custom count is used if it fits;
            // otherwise it starts at 2 (3 for a pickup first measure), grows by 2 while the beat
            // total is still below the minimum at the last planned measure, and shrinks by 1 at
            // each measure where the total reaches the maximum.
            float totalNotes = 0; //totalNotes 是每个小节最大Note数目的累加，得到改行总共的音符数
            int maximum = 18;
            int minimum = 8;
            if (isSingleLineMode)
            {
                maximum = 9999;
                minimum = 9000;
            }
            if (startMeasure >= _measureList.Count)
                return 0;

            if (_customMeasuresPerSystem > 0)
            {
                if (startMeasure + _customMeasuresPerSystem - 1 < _measureList.Count)
                    return _customMeasuresPerSystem;
            }
            // Any 16th note in the list divides both bounds by 3, and any 32nd by 4, with integer
            // division: 8 and 18 become 2 and 6, or 2 and 4.
            int minNoteTypeCount = 1;
            foreach(Measure temp in _measureList)
            {
                foreach(Note note in temp.GetNoteList())
                {
                    if(note.type.Equals("16th"))
                    {
                        if(minNoteTypeCount < 3)
                            minNoteTypeCount = 3;
                    }
                    else if(note.type.Equals("32nd"))
                    {
                        if (minNoteTypeCount < 4)
                            minNoteTypeCount = 4;
                    }
                }
            }

            minimum /= minNoteTypeCount;
            maximum /= minNoteTypeCount;

            int addMeasure = 2;  //每行2个小节
            // Example: with 2-beat measures the totals 2 and 4 stay below 8 at the second measure,
            // so 2 more are added, and totals 6 and 8 end the loop with 4 measures. Measures of 4
            // beats reach 8 after two, so the count stays at 2.
            if (startMeasure == 0 && IsWeakStartMeasure())
                addMeasure += 1; //如果第一个小节是弱起，那么就是2+1个小节
            for (int measure = startMeasure; measure < startMeasure + addMeasure; measure++)
            {
                if (measure >= _measureList.Count)
                {
                    break;
                }
                totalNotes += measureNotes[measure];
                if (totalNotes < minimum)
                {
                    if (measure + 1 == startMeasure + addMeasure)
                    {
                        addMeasure += 2;
                    }
                }
                else if (totalNotes >= maximum)
                {
                    // Inside the loop, measure + 1 never exceeds startMeasure + addMeasure, so
                    // every measure at or over the maximum removes one.
                    if (measure + 1 <= startMeasure + addMeasure)
                    {
                        addMeasure -= 1;
                    }
                }
            }


            // Clamps to the measures left, so the last system may be shorter; past the end, 0 is
            // returned, which stops CalSystemCount.
            if (startMeasure + addMeasure > totalMeasures)
                addMeasure = totalMeasures - startMeasure;

            return addMeasure;
        }


        //Code Description: 获取小节所在的行号
        public int GetSystemNumber(int idxMeasure)
        {
            // Returns the 1-based system holding the measure number, or 0 when that measure has
            // not been drawn; it matches measure numbers, not list indices.
            for(int i = 0;i<_measuresInSystem.Count;i++)
            {
                foreach(int item in _measuresInSystem[i])
                {
                    if (item == idxMeasure)
                        return i + 1;
                }
            }
            return 0;
        }

        //Code Description: 判断分句是否为第一个小节的弱起
        bool IsWeakStartMeasure()
        {
            // Integer division floors the beat count: with 480 per beat and 4 beats, durations of
            // 480 give 1 (a pickup), 1800 give 3 (also a pickup) and 1920 give 4 (not a pickup).
            int realDiv = _GetRealDivisions();

            int firstMeaNotes = 0;
            foreach (Note note in _measureList[0].GetNoteList())
            {
                if (note.staff.Equals("1") && !note.isChord)
                    firstMeaNotes += int.Parse(note.duration);
            }

            if (firstMeaNotes / realDiv < _measureList[0].beats)
                return true;
            else
                return false;
        }

        //Code Description: 计算系统行数
        int CalSystemCount()
        {

            // Splits the list from index 0 into systems until CalMeasuresNextSystem returns 0,
            // recording each system's size and Measure objects, and returns the number of systems.
            int measures = 0;
            int total = 0;
            int addMeasure = 0;
            systemMeasuresList = new List<int>();
            measuresListInSystem = new List<List<Measure>>();

            do
            {
                addMeasure = CalMeasuresNextSystem(measures);
                if (addMeasure > 0)
                {
                    systemMeasuresList.Add(addMeasure);
                    total++;

                    List<Measure> measuresInSystem = new List<Measure>();
                    for(int i = 0;i<addMeasure;i++)
                    {
                        measuresInSystem.Add(_measureList[measures + i]);
                    }
                    measuresListInSystem.Add(measuresInSystem);
                }
                measures += addMeasure;
            } while (addMeasure > 0);
            return total;
        }

        //Code Description: 获取五线谱调式、拍子、谱表数等基本信息
        public void _GetScoreInfo()
        {
            // totalMeasures comes from the list actually drawn, but the attributes below always
            // come from part 1's first measure, even when a different list was passed.
            if (totalMeasures == 0)
                totalMeasures = _measureList.Count;

            //这里使用第一分声部x的第一小节的基本属性作为整个款的基本属性
            Measure firstMeasure = _score.GetPart(1).GetMeasureList()[0];

            staves = firstMeasure.staves;
            fifth = firstMeasure.fifths;
            beatType = firstMeasure.beatType;
            beats = firstMeasure.beats;
            clefs = firstMeasure.clefs;

            // int.Parse throws if the divisions text is not an integer.
            divisions = int.Parse(firstMeasure.divisions);//一拍中共有多少个duration

            stavePositions = new float[staves];
            for (int i = 0; i < staves; i++)
            {
                stavePositions[i] = 0;
            }
        }

        //Code Description: 获取音符时长
        float _getNoteScale(Note note)
        {
            // Gives the duration in beats: a duration of 240 with 480 per beat gives 0.5.
            int realDiv = _GetRealDivisions();
            return float.Parse(note.duration) / realDiv;
        }

        //Code Description：根据音符位置获取其Y坐标，准确应该是音符对应符头位置对应的设备上的Y位置
        float CalNoteYPosition(Note note, StaveDrawInfo info)
        {
            // Returns the head's y offset from the note row. Rests use fixed offsets per type on
            // staff 1, the same moved down by the stave interval plus 4 intervals on staff 2, and
            // then 2 intervals lower in both cases. Pitched notes start at -5L for a G clef or +L
            // for an F clef, add half an interval per step above C, and add 3.5 intervals per
            // octave above 4, including the measure's octave shift.
            float noteYpos = 0;  //offset
            if (note.isRest)
            {
                if (note.staff.Equals("1"))
                {
                    if (note.type == "quarter")
                    {
                        noteYpos = 0f;
                    }
                    else if (note.type == "half")
                    {
                        noteYpos += info._lineInterval / 5f;
                    }
                    else if (note.type == "whole")
                    {
                        noteYpos += info._lineInterval / 1.3f;
                    }
                    else
                        noteYpos = -1 * 20;
                }
                else if (note.staff.Equals("2"))
                {
                    if (note.type == "quarter")
                    {
                        noteYpos = 0f;
                    }
                    else if (note.type == "half")
                    {
                        noteYpos += info._lineInterval / 5f;
                    }
                    else if (note.type == "whole")
                    {
                        noteYpos += info._lineInterval / 1.3f;
                    }
                    else
                        noteYpos = -1 * 20;
                    noteYpos -= info._staveInterval + 4 * info._lineInterval;
                }

                return noteYpos - info._lineInterval * 2;
            }
            else
            {
                if (note.staff.Equals("1"))
                {
                    //处理谱表类型
                    if (clefs[0].sign.Equals("G"))
                    {
                        noteYpos = -5 * info._lineInterval;
                    }
                    else if (clefs[0].sign.Equals("F"))
                    {
                        noteYpos = 1 * info._lineInterval;
                    }
                }
                else if (note.staff.Equals("2"))
                {
                    if (clefs[1].sign.Equals("G"))
                    {
                        noteYpos = -5 * info._lineInterval;
                    }
                    else if (clefs[1].sign.Equals("F"))
                    {
                        noteYpos = 1 * info._lineInterval;
                    }
                    //左右谱表间距
                    noteYpos -= info._staveInterval + 4 * info._lineInterval;
                }

                switch(note.step)
                {
                    case "C":
                        break;
                    case "D":
                        noteYpos += info._lineInterval / 2 * 1;
                        break;
                    case "E":
                        noteYpos += info._lineInterval / 2 * 2;
                        break;
                    case "F":
                        noteYpos += info._lineInterval / 2 * 3;
                        break;
                    case "G":
                        noteYpos += info._lineInterval / 2 * 4;
                        break;
                    case "A":
                        noteYpos += info._lineInterval / 2 * 5;
                        break;
                    case "B":
                        noteYpos += info._lineInterval / 2 * 6;
                        break;
                    default:
                        break;
                }
                // Example with a G clef on staff 1 and L = 20: E4 gives -100 + 20 = -80, and C5
                // gives -100 + 70 = -30.
                noteYpos += (int.Parse(note.octave) + note.parentMeasure.octaveShift - 4) * info._lineInterval * 3.5f;
                return noteYpos;
            }
        }

        //Code Description: 获取每拍对应的duration
        int _GetRealDivisions()
        {
            // Finds the beat length in duration units: the duration of the first quarter note
            // found (eighth note for x/8 time), searching every measure in order. The parsed
            // divisions value is used when no such note exists. The list is rescanned on every
            // call.
            string typeName;
            if (beatType == 4)
            {
                typeName = "quarter";
            }
            else if (beatType == 8)
            {
                typeName = "eighth";
            }
            else
            {
                typeName = "quarter";
            }

            foreach (Measure measure in _measureList)
            {
                foreach (Note note in measure.GetNoteList())
                {
                    if (note.type == typeName)
                    {
                        return int.Parse(note.duration);
                    }
                }
            }

            return divisions;
        }

        //Code Description: 获取两线（可以不垂直）交叉点
        Vector3 GetCrossPoint(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2)
        {
            // Intersects line p1-p2 with line q1-q2 using determinants. With p vertical, x is
            // p1.x; for example, p = (50,0)-(50,20) and q = (0,0)-(100,10) give (50, 5). Parallel
            // lines make step 0 and give non-finite values, and z is always 0.
            Vector3 intersection;
            float step = (q2.x - q1.x) * (p1.y - p2.y) - (p2.x - p1.x) * (q1.y - q2.y);
            float value = (p1.y - q1.y) * (p2.x - p1.x) * (q2.x - q1.x) + q1.x * (q2.y - q1.y) * (p2.x - p1.x) - p1.x * (p2.y - p1.y) * (q2.x - q1.x);
            intersection.x = value / step;

            step = (p1.x - p2.x) * (q2.y - q1.y) - (p2.y - p1.y) * (q1.x - q2.x);
            value = p2.y * (p1.x - p2.x) * (q2.y - q1.y) + (q2.x - p2.x) * (q2.y - q1.y) * (p1.y - p2.y) - q2.y * (q1.x - q2.x) * (p2.y - p1.y);
            intersection.y = value / step;
            intersection.z = 0;
            return intersection;
        }

        //Code Description: 读取PNG格式文件，放到字节byte数组里面
        byte[] ReadPNG(string path)
        {
            // Opens the file read-only, reads its full length into a new array with one Read call,
            // and closes it.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, SeekOrigin.Begin);
            //创建文件长度缓冲区
            byte[] bytes = new byte[fileStream.Length];
            //读取文件
            fileStream.Read(bytes, 0, (int)fileStream.Length);
            //释放文件读取流
            fileStream.Close();
            fileStream.Dispose();
            fileStream = null;
            return bytes;
        }

        public float ScrollSpeed()
        {
            // Gives canvas units per second: the beat length divided by seconds per beat. Example:
            // 100 units per beat at 120 BPM gives 100 / 0.5 = 200. It uses the beat length of the
            // last system drawn.
            return noteLengthInSystem / (60f / _score.GetBeatsPerMinute());
        }
    }
}
