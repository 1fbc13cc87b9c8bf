/*
 * Turns one MusicXML <measure> element into a Measure holding its notes, plus the attribute,
 * direction, harmony, tempo, backup and barline data found in it. The nested DTD classes hold the
 * element and attribute names the parser compares against. ClefInfo, DirectionInfo, HarmonyInfo
 * and BarlineInfo are plain holders filled during parsing. The XML constructor links to the
 * previous measure and inherits its octave shift unless that measure stopped it, then walks the
 * child elements in document order. Directions, harmonies and backups record how many notes had
 * been parsed when they appeared, which ties each of them to the next note.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Collections.Generic;

namespace MusicXml
{
    //DTD
    public class DTD
    {
        public DTD() { }

        //score类的名称，用于检查xml文档是否符合标准
        public class Score
        {
            public Score() { }
            public static string ATTR_VERSION = "version"; //xml版本号
            public static string ELE_WORK = "work"; //原作信息
            public static string ELE_WORKTITLE = "work-title"; //原作标题
            public static string ELE_MOVEMENTTITLE = "movement-title"; //原作标题
            public static string ELE_PART_LIST = "part-list"; //乐段列表
            public static string ELE_SCORE_PART = "score-part"; //乐段
            public static string ELE_SCORE_INSTRUMENT = "score-instrument"; //乐器
            public static string ELE_INSTRUMENT_NAME = "instrument-name"; //乐器名称
            /// <summary>
            /// A value compared against element text, not an element name.
            /// </summary>
            public static string ELE_VALUE_UKULELE = "Ukulele";
        }

        //part类的名称，用于检查xml文档是否符合标准
        public class Part
        {
            public Part() { }
            public static string ATTR_ID = "id";
            public static string ELE_MEASURE = "measure";
        }

        //measure类的名称，用于检查xml文档是否符合标准
        public class Measure
        {
            //attr
            public Measure() { }
            public static string ATTR_NUMBER = "number"; //小节号
            public static string ATTR_WIDTH = "width"; //小节宽度
            public static string ATTR_FINE = "fine"; //结束符号
            public static string ATTR_DACAPO = "dacapo"; //从头开始符号
            public static string ATTR_TYPE = "type"; //表情记号开始或结束

            //ele
            //attributes
            public static string ELE_ATTRIBUTES = "attributes"; //小节属性
            public static string ELE_ATTRIBUTES_DIVISIONS = "divisions"; //最小时值下每小节时值数
            public static string ELE_ATTRIBUTES_KEY = "key"; //调号属性
            public static string ELE_ATTRIBUTES_KEY_FIFTHS = "fifths"; //调号
            public static string ELE_ATTRIBUTES_KEY_MODE = "mode"; //大小调
            public static string ELE_ATTRIBUTES_TIME = "time"; //拍号属性
            public static string ELE_ATTRIBUTES_TIME_BEATS = "beats";  //拍号
            public static string ELE_ATTRIBUTES_TIME_BEATS_TYPE = "beat-type"; //拍子类型
            public static string ELE_ATTRIBUTES_STAVES = "staves"; //谱表数目
            public static string ELE_ATTRIBUTES_CLEF = "clef"; //谱号属性
            public static string ELE_ATTRIBUTES_CLEF_SIGN = "sign"; //谱号符号
            public static string ELE_ATTRIBUTES_CLEF_LINE = "line"; //谱号所在线位置
            /// <summary>
            /// Although listed with the attributes, these two are read as XML attributes: location
            /// on &lt;barline&gt; and direction on its &lt;repeat&gt; child.
            /// </summary>
            public static string ELE_ATTRIBUTES_BARLINE_LOCATION = "location"; //barline 位置
            public static string ELE_ATTRIBUTES_BARLINE_DIRECTION = "direction"; //barline 方向

            //barline
            public static string ELE_BARLINE = "barline"; //公共线属性
            public static string ELE_ATTRIBUTES_BARLINE_TIMES = "times"; // 反复数目
            public static string ELE_BARLINE_BARSTYLE = "bar-style"; //barline 样式
            public static string ELE_BARLINE_REPEAT = "repeat"; //barline 的结尾符号

            //direction
            public static string ELE_DIRECTION = "direction"; //方向标志属性
            public static string ELE_DIRECTION_DIRECTION_TYPE = "direction-type";
            public static string ELE_DIRECTION_DIRECTION_TYPE_WORDS = "words"; //文字型表情记号
            public static string ELE_DIRECTION_DIRECTION_TYPE_METRONOME = "metronome"; //节拍速度属性
            public static string ELE_DIRECTION_DIRECTION_TYPE_METRONOME_BEAT_UNIT = "beat-unit";//每分钟速度对应的时值类型
            public static string ELE_DIRECTION_DIRECTION_TYPE_METRONOME_PER_MINUTE = "per-minute"; //每分钟的速度
            public static string ELE_DIRECTION_DIRECTION_TYPE_DYNAMICS = "dynamics"; //强弱首位表情记号（文字型属性）
            public static string ELE_DIRECTION_DIRECTION_TYPE_WEDGE = "wedge"; // < > 渐强渐弱表情术语
            public static string ELE_DIRECTION_DIRECTION_TYPE_OCTAVESHIFT = "octave-shift"; //上下8度
            public static string ELE_DIRECTION_SOUND = "sound"; //声音属性
            public static string ELE_DIRECTION_VOICE = "voice"; 
            public static string ELE_DIRECTION_STAFF = "staff"; //谱表属性

            //sound
            public static string ELE_SOUND = "sound"; //声音属性
            public static string ELE_NOTE = "note"; //音符属性
            public static string ELE_BACKUP = "backup"; //独立声部属性
            public static string ELE_BACKUP_DURATION = "duration";
            public static string ELE_HARMONY = "harmony"; //和弦属性
            public static string ELE_HARMONY_ROOT = "root"; 
            public static string ELE_HARMONY_ROOT_ROOTSTEP = "root-step"; //对应音符
            public static string ELE_HARMONY_KIND = "kind"; //和弦kind
        }

        //note类的名称，用于检查xml文档是否符合标准
        public class Note
        {
            public Note() { }
            //attr
            public static string ATTR_TYPE = "type"; 
            public static string ATTR_NUMBER = "number";
            public static string ATTR_PRINT_OBJECT = "print-object";
            /// <summary>
            /// Read from the measure-level &lt;sound&gt; element by Measure._ParseMeasure, even
            /// though it is grouped under Note.
            /// </summary>
            public static string ATTR_TEMPO = "tempo"; //节奏速度属性
            public static string ATTR_ORIENTATION = "orientation"; //up 或 down

            //ele
            public static string ELE_PITCH = "pitch"; //音高属性
            public static string ELE_PITCH_STEP = "step"; //音名
            public static string ELE_PITCH_OCTAVE = "octave"; //音名下的倍频程数
            public static string ELE_PITCH_ALTER = "alter";  //是否是变化音
            public static string ELE_DURATION = "duration"; //节拍长短
            public static string ELE_CHORD = "chord"; //和弦属性
            public static string ELE_INSTRUMENT = "instrument";
            public static string ELE_VOICE = "voice"; //声部数
            public static string ELE_TYPE = "type"; 
            public static string ELE_STEM = "stem"; 
            public static string ELE_STAFF = "staff";
            public static string ELE_REST = "rest"; //休止符属性
            public static string ELE_LYRIC = "lyric"; //歌词属性
            public static string ELE_LYRIC_TEXT = "text";
            public static string ELE_DOT = "dot";
            public static string ELE_TIE = "tie";
            public static string ELE_NOTATIONS = "notations";
            public static string ELE_NOTATIONS_TIED = "tied";
            public static string ELE_NOTATIONS_SLUR = "slur";
            public static string ELE_NOTATIONS_TECHNICAL = "technical";
            public static string ELE_NOTATIONS_TECHNICAL_FRET = "fret";
            public static string ELE_NOTATIONS_TECHNICAL_STRING = "string";
            public static string ELE_BEAM = "beam"; //符尾属性
            public static string ELE_ACCIDENTAL = "accidental"; //变音记号属性

            //value
            public static string VALUE_ACCIDENTAL_FLAT = "flat";
            public static string VALUE_ACCIDENTAL_SHARP = "sharp";
            public static string VALUE_ACCIDENTAL_NATURAL = "natural";
            public static string VALUE_STEM_UP = "up";
            public static string VALUE_STEM_DOWN = "down";
            public static string VALUE_NO = "no";

        }
    }

    //score类中的乐器信息
    public class ClefInfo
    {
        /// <summary>
        /// Numbered from 1, matching the MusicXML clef number attribute; list index is staveNum -
        /// 1.
        /// </summary>
        public int staveNum;
        public int line; //判断音符4还是5线施谱
        public string sign; //判断是G或是F谱号
    }

    //direction类中的信息
    public class DirectionInfo
    {
        /// <summary>
        /// Holds relative-x when present, otherwise default-x, otherwise 0.
        /// </summary>
        public float defaultX;
        public float defaultY;
        /// <summary>
        /// The parser sets "words", "words-Fine", "words-D.C", "dynamics" or "wedge". It stays ""
        /// for a direction holding only a metronome or an octave shift.
        /// </summary>
        public string type = "";//文字型表情记号类型（varangdu && other class）
        public string words;
        /// <summary>
        /// Stays 0 when the direction has no &lt;staff&gt; child.
        /// </summary>
        public int staff;
        /// <summary>
        /// Count of notes parsed before this direction, which is the index the following note will
        /// take.
        /// </summary>
        public int noteIndex;
    }
    
    //和弦的结构信息
    public class HarmonyInfo
    {
        public string step;
        public string kind;
        /// <summary>
        /// Count of notes parsed before this harmony, which is the index of the note it precedes.
        /// </summary>
        public int noteIndex;
    }

    //每个小节的barline的信息
    public static class BarLineType
    {
        public static string Regular = "regular";
        public static string Dotted = "dotted";
        public static string Dashed = "dashed";
        public static string Heavy = "heavy";
        public static string Light_light = "light-light";
        public static string Light_heavy = "light-heavy";
        public static string Heavy_light = "heavy-light";
        public static string Heavy_heavy = "heavy-heavy";
        public static string Tick = "tick";
        public static string Short = "short";
        public static string None = "none";
    }

    /// <summary>
    /// Until a &lt;barline&gt; element is parsed, a measure has a regular, right-side barline with
    /// no repeat.
    /// </summary>
    public class BarlineInfo
    {
        public string barStyle = BarLineType.Regular;
        public float lightWidth = 3;
        public float heavyWidth = 10;
        public bool isLeftLocation = false;
        /// <summary>
        /// Receives the direction attribute of &lt;repeat&gt; ("forward" or "backward" in
        /// MusicXML); it stays "" when there is no repeat.
        /// </summary>
        public string repeatString = "";
        public int repeatTimes = 1;
    }

    //measure structure class :包括开始、结束、属性、sound
    public class Measure
    {
        /// <summary>
        /// The parsed &lt;measure&gt; element; it stays null for measures built by the generating
        /// constructor.
        /// </summary>
        public XElement _content;
         /// <summary>
         /// Notes in document order; each note's noteIdInMeasure equals its index here.
         /// </summary>
         private List<Note> _noteList;
         private int _measureNumber;

        //         <attributes>
        //          <divisions>4</divisions>
        public string width;
        /// <summary>
        /// beats and beatType stay 0 unless this measure contains a &lt;time&gt; element.
        /// </summary>
        public int beats;
        public int beatType;
        /// <summary>
        /// Raw text of &lt;divisions&gt;; null when this measure has none.
        /// </summary>
        public string divisions;
        public string keyMode;
        public string fifths;
        public int staves;
        public List<ClefInfo> clefs;
        /// <summary>
        /// These defaults are kept unless a metronome or a measure-level sound tempo overwrites
        /// them.
        /// </summary>
        public string beatUnit = "quarter";
        public string beatPerMinute = "100";
        /// <summary>
        /// hasMetro is set only by a metronome &lt;per-minute&gt;, and hasTempo only by a sound
        /// tempo attribute.
        /// </summary>
        public bool hasMetro = false;
        public bool hasTempo = false;
        /// <summary>
        /// Integer from the fine attribute of a direction &lt;sound&gt;; 0 when absent.
        /// </summary>
        public int fineMeasure = 0;
        public bool dacapo = false;
        public List<DirectionInfo> directionList;
        public List<HarmonyInfo> harmonyList;
        /// <summary>
        /// -1 means no &lt;backup&gt;; otherwise the number of notes parsed before the last backup
        /// in the measure.
        /// </summary>
        public int backupID;
        public string backupDuration;
        public BarlineInfo barlineInfo;
        public string dynamicStr = "";
        /// <summary>
        /// Holds only the first wedge type met in this measure.
        /// </summary>
        public string wedge = "";
        /// <summary>
        /// -1 after "down", +1 after "up", otherwise inherited from the previous measure.
        /// </summary>
        public int octaveShift = 0;
        /// <summary>
        /// A "stop" does not clear octaveShift here; it makes the next measure start from 0.
        /// </summary>
        public bool stopOctave = false;
        public Measure prevMeasure = null;

        //parse
        public Measure(string content, Measure prevMeasure)
        {
            // The lists and barlineInfo must exist before _ParseMeasure runs, because parsing
            // appends to and writes into them.
            _noteList = new List<Note>();
            // content must be a single well-formed XML element; XElement.Parse throws an
            // XmlException otherwise.
            _content = XElement.Parse(content);
            clefs = new List<ClefInfo>();
            backupID = -1;
            directionList = new List<DirectionInfo>();
            harmonyList = new List<HarmonyInfo>();

            // The octave shift is set before parsing, so an octave-shift in this measure overrides
            // the inherited value. For example, a previous +1 without stop gives +1 here until a
            // "down" sets -1, while a previous stop gives 0.
            if(prevMeasure != null)
            {
                this.prevMeasure = prevMeasure;
                if (prevMeasure.stopOctave)
                    octaveShift = 0;
                else
                    octaveShift = prevMeasure.octaveShift;
            }
            barlineInfo = new BarlineInfo();
            // _ParseMeasure's return value is ignored; it always returns true.
            _ParseMeasure();
            
        }


        //根据一拍几个now生成默认measure
        public Measure(int measureNumber, int beat,int divisions, int type = -1, int staveCnt = 2)
        {
            _noteList = new List<Note>();
            clefs = new List<ClefInfo>();
            backupID = -1;
            directionList = new List<DirectionInfo>();
            harmonyList = new List<HarmonyInfo>();
            barlineInfo = new BarlineInfo();
            if (type == -1) //如果不是倚音
            {
                _measureNumber = measureNumber;
                // The loop body runs once (num = 0), adding a single note numbered 1: "half" when
                // beat is 2 and "whole" for any other beat.
                for (int num = 0; num < 1; num++)
                {
                    if (beat == 2)
                        _noteList.Add(new Note("half", measureNumber, divisions, beat, num + 1, type, null));
                    else if (beat == 3)
                    {
                        _noteList.Add(new Note("whole", measureNumber, divisions, beat, num + 1, type, null));
                    }
                    else
                        _noteList.Add(new Note("whole", measureNumber, divisions, beat, num + 1, type, null));
                }

            }

        }

        //set-get
        public int MeasureNumber
        {
            get
            {
                return _measureNumber;
            }
            // Copies the new number into every note, so notes stay consistent with their measure
            // after insertion or renumbering.
            set
            {
                _measureNumber = value;
                // only update measure number for new measure.
                // because measure content will not modify when inserting/appending measure until time span exceed measure duration

                foreach (Note note in _noteList)//measure => note
                {
                    note.measureNumber = value;
                }
            }
        }
        //获得小节号
        public int GetMeasureNumber()
        {
            return _measureNumber;
        }

        //get a measure's notelist
        public List<Note> GetNoteList()
        {
            return _noteList;
        }

        // ==================

        //解析measure
        private bool _ParseMeasure()
        {
            // If the number attribute is not an integer, the previous measure's number + 1 is
            // used; for example, a previous measure 4 gives 5. Without a previous measure, the
            // value stays 0, since TryParse sets its out argument to 0 on failure.
            if (!int.TryParse(_content.Attribute(DTD.Measure.ATTR_NUMBER).Value, out _measureNumber) && prevMeasure != null)
                _measureNumber = prevMeasure.MeasureNumber + 1;
            // The explicit XAttribute-to-string conversion yields null when the width attribute is
            // absent.
            width = (string)_content.Attribute(DTD.Measure.ATTR_WIDTH);

            // Children are handled in document order, so when a Note is built, the measure's
            // fields hold only values from elements before it.
            foreach (XElement element in _content.Elements())
            {
                if (element.Name == DTD.Measure.ELE_NOTE)
                {
                    Note note;
                    // Each note receives the previous note of this measure (null for the first)
                    // and this measure.
                    if (_noteList.Count > 0)
                        note = new Note(element.ToString(), _noteList[_noteList.Count - 1], this);
                    else
                        note = new Note(element.ToString(), null, this);
                    // Measure number and in-measure index are assigned after construction; the
                    // index equals the note's position in _noteList.
                    note.measureNumber = _measureNumber;
                    note.noteIdInMeasure = _noteList.Count;
                    _noteList.Add(note);//小节中存储的音符信息
                }
                else if (element.Name == DTD.Measure.ELE_HARMONY)
                {
                    HarmonyInfo hi = new HarmonyInfo();
                    // Only root-step inside <root> and <kind> are read; a missing one leaves its
                    // field null.
                    foreach (XNode node in element.Nodes())
                    {
                        XElement e = (XElement)node;
                        if (e.Name == DTD.Measure.ELE_HARMONY_ROOT)
                        {
                            foreach (XNode node1 in e.Nodes())
                            {
                                XElement e1 = (XElement)node1;
                                if (e1.Name == DTD.Measure.ELE_HARMONY_ROOT_ROOTSTEP)
                                {
                                    hi.step = e1.Value;
                                }
                            }
                        }
                        else if (e.Name == DTD.Measure.ELE_HARMONY_KIND)
                        {
                            hi.kind = e.Value;
                        }
                    }
                    // For example, a harmony met after three notes gets index 3, the slot of the
                    // note that follows it.
                    hi.noteIndex = _noteList.Count;
                    harmonyList.Add(hi);
                }
                   //解析<direction> 文字帕和单词
                else if (element.Name == DTD.Measure.ELE_DIRECTION)
                {
                    // One DirectionInfo is added per <direction>, even when none of its children
                    // are recognised.
                    DirectionInfo dirInfo = new DirectionInfo();
                    foreach (XNode node in element.Nodes())
                    {
                        XElement e = (XElement)node;
                        if (e.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE)
                        {
                            foreach (XNode node1 in e.Nodes())
                            {
                                XElement e1 = (XElement)node1;
                                // Metronome data goes into the measure's tempo fields, not into
                                // dirInfo.
                                if (e1.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_METRONOME)
                                {
                                    foreach (XNode node2 in e1.Nodes())
                                    {
                                        XElement e2 = (XElement)node2;
                                        if (e2.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_METRONOME_BEAT_UNIT)
                                        {
                                            beatUnit = e2.Value;
                                        }
                                        else if (e2.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_METRONOME_PER_MINUTE)
                                        {
                                            beatPerMinute = e2.Value;
                                            // A beat-unit without per-minute changes beatUnit but
                                            // leaves hasMetro false.
                                            hasMetro = true;
                                        }
                                    }
                                }
                                else if (e1.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_WORDS)
                                {
                                    dirInfo.words = e1.Value;
                                    dirInfo.type = "words";
                                    // "Fine" must match exactly, while "D.C" is a substring test;
                                    // for example, "D.C. al Fine" becomes "words-D.C".
                                    if (dirInfo.words == "Fine")
                                    {
                                        dirInfo.type = "words-Fine";
                                    }
                                    else if (dirInfo.words.Contains("D.C"))
                                    {
                                        dirInfo.type = "words-D.C";
                                    }
                                    //属性可以为空
                                      XAttribute relativeXAttr = e1.Attribute("relative-x"); 
                                        if(relativeXAttr == null)
                                        {    XAttribute defaultXAttr = e1.Attribute("default-x");
                                            if(defaultXAttr == null)
                                                 dirInfo.defaultX = 0;
                                            else
                                                 dirInfo.defaultX = float.Parse(defaultXAttr.Value, CultureInfo.InvariantCulture);
                                        }else
                                                dirInfo.defaultX = float.Parse(relativeXAttr.Value, CultureInfo.InvariantCulture);
                                     XAttribute defaultYAttr = e1.Attribute("default-y");
                                        if(defaultYAttr == null)
                                            dirInfo.defaultY = 0;
                                        else
                                            dirInfo.defaultY = float.Parse(defaultYAttr.Value, CultureInfo.InvariantCulture);
                                
                                }
                                else if (e1.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_DYNAMICS)
                                {
                                    dirInfo.type = "dynamics";
                                    foreach (XNode node3 in e1.Nodes())
                                    {
                                        XElement e3 = (XElement)node3;
                                        // Takes the element name of the last child; for example,
                                        // <dynamics><mf/></dynamics> gives "mf". A later dynamics
                                        // direction in the same measure overwrites it.
                                        dynamicStr = e3.Name.ToString();
                                    }

                                }
                                else if (e1.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_WEDGE)
                                {
                                    dirInfo.type = "wedge";
                                    XAttribute type = e1.Attribute(DTD.Measure.ATTR_TYPE);
                                    if (type != null)
                                    {
                                        // The first wedge type wins; for example, a "crescendo"
                                        // followed by a "stop" leaves "crescendo".
                                        if (wedge == "")
                                            wedge = type.Value;
                                    }
                                }
                                else if(e1.Name == DTD.Measure.ELE_DIRECTION_DIRECTION_TYPE_OCTAVESHIFT)
                                {
                                    XAttribute type = e1.Attribute(DTD.Measure.ATTR_TYPE);
                                    if(type != null)
                                    {
                                        // "down" and "up" set the shift, "stop" only flags it for
                                        // the next measure, and any other value is ignored;
                                        // dirInfo.type is not set here.
                                        string tempType = type.Value;
                                        if(tempType.Equals("down"))
                                        {
                                            octaveShift = -1;
                                        }
                                        else if(tempType.Equals("up"))
                                        {
                                            octaveShift = +1;
                                        }
                                        else if(tempType.Equals("stop"))
                                        {
                                            stopOctave = true;
                                        }
                                    }   

                                }
                             
                            }
                        }
                        else if (e.Name == DTD.Measure.ELE_DIRECTION_STAFF)
                        {
                            // int.Parse throws if the staff text is not an integer.
                            dirInfo.staff = int.Parse(e.Value);
                        }
                        else if (e.Name == DTD.Measure.ELE_DIRECTION_SOUND)
                        {
                            XAttribute fine = e.Attribute(DTD.Measure.ATTR_FINE);
                            if (fine != null)
                            {
                                // fine is parsed as an integer; dacapo becomes true only for the
                                // exact value "yes".
                                fineMeasure = int.Parse(fine.Value);
                            }
                            XAttribute dacapoAttr = e.Attribute(DTD.Measure.ATTR_DACAPO);
                            if (dacapoAttr != null)
                            {
                                if (dacapoAttr.Value == "yes")
                                    dacapo = true;
                            }

                        }
                    }
                    // Recorded after all children, so the index counts only the notes that came
                    // before this direction.
                    dirInfo.noteIndex = _noteList.Count;
                    directionList.Add(dirInfo);//记录当前音符列表进行到什么位置

                }

                    // 解析attribute
                else if (element.Name == DTD.Measure.ELE_ATTRIBUTES)
                {
                    foreach (XNode node in element.Nodes())
                    {
                        XElement e = (XElement)node;
                        if (e.Name == DTD.Measure.ELE_ATTRIBUTES_DIVISIONS)
                        {
                            divisions = e.Value;
                        }
                        else if (e.Name == DTD.Measure.ELE_ATTRIBUTES_KEY)
                        {
                            foreach (XNode node1 in e.Nodes())
                            {
                                XElement e1 = (XElement)node1;
                                if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_KEY_FIFTHS)
                                {
                                    fifths = e1.Value;
                                }
                                else if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_KEY_MODE)
                                {
                                    keyMode = e1.Value;
                                }
                            }
                        }
                        else if (e.Name == DTD.Measure.ELE_ATTRIBUTES_TIME)
                        {
                            foreach (XNode node1 in e.Nodes())
                            {
                                XElement e1 = (XElement)node1;
                                if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_TIME_BEATS)
                                {
                                    beats = int.Parse(e1.Value);
                                }
                                else if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_TIME_BEATS_TYPE)
                                {
                                    beatType = int.Parse(e1.Value);
                                }
                            }

                        }
                        else if (e.Name == DTD.Measure.ELE_ATTRIBUTES_STAVES)
                        {
                            // Each <staves> element appends ClefInfo entries numbered 1 to n, so a
                            // later <clef> can address them by number.
                            staves = int.Parse(e.Value);
                            for (int i = 0; i < staves; ++i)
                            {
                                ClefInfo clef = new ClefInfo();
                                clef.staveNum = i + 1;
                                clefs.Add(clef);

                             }
                        }
                        else if (e.Name == DTD.Measure.ELE_ATTRIBUTES_CLEF)
                        {
                            // When no ClefInfo exists yet, two default ones numbered 1 and 2 are
                            // created so that clefs with those numbers have a slot.
                            if(clefs.Count <1)
                            {
                                for(int c = 0; c< 2;c++)
                                {
                                    ClefInfo clef = new ClefInfo();
                                    clef.staveNum = c+1;
                                    clefs.Add(clef);
                                }
                            }

                            foreach (XNode node1 in e.Nodes())
                            {
                                XElement e1 = (XElement)node1;

                                if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_CLEF_SIGN)
                                {
                                    // A missing number attribute defaults to "1"; number="2"
                                    // writes clefs[1], and a number of 0 or less is skipped.
                                    int num = int.Parse((string)e.Attribute(DTD.Measure.ATTR_NUMBER) ?? "1");
                                    if (num - 1 >= 0)
                                        clefs[num - 1].sign = e1.Value;
                                }
                                else if (e1.Name == DTD.Measure.ELE_ATTRIBUTES_CLEF_LINE)
                                {
                                    int num = int.Parse((string)e.Attribute(DTD.Measure.ATTR_NUMBER) ?? "1");
                                   if (num - 1 >= 0)
                                    clefs[num - 1].line = int.Parse(e1.Value);
                                }
                            }
                        }

                    }
                }
                else if (element.Name == DTD.Measure.ELE_SOUND)
                {
                    // Both this tempo attribute and a metronome per-minute write beatPerMinute, so
                    // whichever comes later in document order wins.
                    foreach (XAttribute a in element.Attributes())
                    {
                        if (a.Name == DTD.Note.ATTR_TEMPO)
                        {
                            beatPerMinute = a.Value;
                            hasTempo = true;
                        }
                    }

                }
                else if (element.Name == DTD.Measure.ELE_BACKUP)
                {
                    foreach (XNode node in element.Nodes())
                    {
                        XElement e = (XElement)node;
                        if (e.Name == DTD.Measure.ELE_BACKUP_DURATION)
                        {
                            // Only the last <backup> with a duration is kept; backupID is the
                            // count of notes parsed before it.
                            backupID = _noteList.Count;
                            backupDuration = e.Value;
                        }
                    }
                }
                else if (element.Name == DTD.Measure.ELE_BARLINE)
                {
                    foreach (XAttribute a in element.Attributes())
                    {
                        // "left" and "right" set the flag; any other value leaves it as it was.
                        if (a.Name == DTD.Measure.ELE_ATTRIBUTES_BARLINE_LOCATION)
                        {
                            if (a.Value.Equals("left"))
                                barlineInfo.isLeftLocation = true;
                            else if (a.Value.Equals("right"))
                                barlineInfo.isLeftLocation = false;
                        }
                    }
                    foreach (XNode node in element.Nodes())
                    {
                        XElement e = (XElement)node;
                        if (e.Name == DTD.Measure.ELE_BARLINE_BARSTYLE)
                        {
                            // With several <barline> elements in a measure, each overwrites
                            // barStyle, location and repeatString, so the last one wins.
                            barlineInfo.barStyle = e.Value;
                        }
                        else if (e.Name == DTD.Measure.ELE_BARLINE_REPEAT)
                        {
                            foreach (XAttribute a in e.Attributes())
                            {
                                if (a.Name == DTD.Measure.ELE_ATTRIBUTES_BARLINE_DIRECTION)
                                {
                                    barlineInfo.repeatString = a.Value;
                                }
                            }
                        }
                    }
                }
    
            }
            // Always returns true.
            return true;
        }
    }
}
