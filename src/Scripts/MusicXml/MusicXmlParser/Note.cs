/*
 * Builds one note of a MusicXML measure, either by parsing a note element's XML or, for generated
 * notes, from a type name and timing values. The parsing constructor first creates the tie and
 * beam lists and a default stem, then walks the element's children. That order lets parsing append
 * to the lists and replace the stem. Pitch, rest, chord, duration, stem, tie, slur, beam, lyric
 * and accidental data land in public fields, mostly as the raw XML strings. The nested Transform
 * holds drawing positions, and drawObj and lyricObj hold Unity objects attached to the note.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using Vectrosity;
using UnityEngine.UI;


namespace MusicXml {
	public class Note {

		public enum SLUR_STATE {
			START = 1,
			INSIDE,
			CONTINUE,
			STOP,
		};

		public enum SLUR_POSITION {
			UP = 1,
			DOWN = 2,
		};

		/// <summary>
		/// Drawing positions for the note's parts; neither constructor assigns the transform field,
		/// so it starts null.
		/// </summary>
		public class Transform {
			public Vector3 position;
			public Vector3 headPosition;
			public Vector3 headJointPosition;
			public Vector3 stemHeadPosition;
			public Vector3 dotPosition;
			public Vector3 articulationPosition;
			public Vector3 slurPosition;
			public List<Vector3> beamPositionList;

            public Transform() { }
		}

		/// <summary>
		/// Previous note in parse order, or null; a chord note copies its stem direction from it.
		/// </summary>
		public Note prevNote;
		
		public Note(string content, Note prev, Measure measure) {
			_content = XElement.Parse (content);
			prevNote = prev;
			beamNumberList = new List<int> ();
			beamTypeList = new List<string> ();
			tieTypeList = new List<string> ();
			// Default stem with no direction; _ParseNote replaces it when it meets a chord or stem
			// element.
			stem = new Stem (STEM_DIRECTION.NONE, STEM_POSITION.LEFT, 3);
			parentMeasure = measure;
			_ParseNote();
		}

		/// <summary>
		/// Creates a note without XML, so _content and parentMeasure stay null; a type of -1, the
		/// default, marks the note as a rest.
		/// </summary>
		public Note(string noteType, int measureNumber, int divisions, int beat, int staffNumber, int type = -1, Note prev = null) {
			prevNote = prev;
			
			beamNumberList = new List<int>();
			beamTypeList = new List<string>();
			tieTypeList = new List<string>();
			stem = new Stem(STEM_DIRECTION.NONE, STEM_POSITION.LEFT, 3);
			if(type == -1)
				isRest = true;
			// Duration scales divisions by note type: with divisions 4 and beat 3, "whole" gives
			// "12" and "half" gives "8", while any other type keeps "4".
			if (noteType.Equals("whole")) {
				divisions *= beat;
			} else if (noteType.Equals("half")) {
				divisions *= 2;
			} 
			duration = divisions.ToString();
			staff = staffNumber.ToString();
			this.type = noteType;
			this.measureNumber = measureNumber;
		}

		bool _ParseNote() {
			// Only print-object="no" hides the note; a missing attribute or any other value leaves
			// needPrintObject true.
			XAttribute printObject = _content.Attribute(DTD.Note.ATTR_PRINT_OBJECT);
			if (printObject != null) {
				string value = printObject.Value;
				if (value == DTD.Note.VALUE_NO)
					needPrintObject = false;
			}
			foreach (var ele in _content.Elements()) {
				if (ele.Name == DTD.Note.ELE_PITCH) {
					XElement child;
					// Step, octave and alter come from the pitch children; alter keeps "0" when
					// the pitch has no alter element.
					foreach (var node in ele.Nodes()) {
						child = (XElement)node;
						if (child.Name == DTD.Note.ELE_PITCH_STEP) {
							step = child.Value;
						} else if (child.Name == DTD.Note.ELE_PITCH_OCTAVE) {
							octave = child.Value;
						} else if (child.Name == DTD.Note.ELE_PITCH_ALTER) {
							alter = child.Value;							
						}
					}
				} else if (ele.Name == DTD.Note.ELE_REST) {
					isRest = true;
				} else if (ele.Name == DTD.Note.ELE_CHORD) {
					isChord = true;
					// A chord note takes the previous note's stem direction so all notes of the
					// chord point the same way; a stem element later in the same note replaces
					// this stem.
					if (prevNote != null) {
						if (prevNote.stem != null)
							stem = new Stem(prevNote.stem.GetDirection(), STEM_POSITION.LEFT, 3);
					}
				} else if (ele.Name == DTD.Note.ELE_STAFF) {
					staff = ele.Value;
				} else if (ele.Name == DTD.Note.ELE_DURATION) {
					duration = ele.Value;
	            } else if (ele.Name == DTD.Note.ELE_STEM) {
					// Any stem value other than the up value gives a DOWN stem.
					if (ele.Value == DTD.Note.VALUE_STEM_UP) {
						stem = new Stem(STEM_DIRECTION.UP, STEM_POSITION.LEFT, 3);
					} else {
						stem = new Stem(STEM_DIRECTION.DOWN, STEM_POSITION.LEFT, 3);
					}
				} else if (ele.Name == DTD.Note.ELE_TYPE) {
					type = ele.Value;
				} else if (ele.Name == DTD.Note.ELE_DOT) {
					hasDot = true;
				} else if (ele.Name == DTD.Note.ELE_TIE) {
					// Every tie type is kept in order, since one note can stop one tie and start
					// another; isTieStop becomes true if any of them is "stop".
					tieTypeList.Add(ele.Attribute(DTD.Note.ATTR_TYPE).Value);
					if (ele.Attribute(DTD.Note.ATTR_TYPE).Value.Equals("stop"))
						isTieStop = true;
				} else if (ele.Name == DTD.Note.ELE_NOTATIONS) {
					XElement child;
					foreach (var node in ele.Nodes()) {
						child = (XElement)node;
						if (child.Name == DTD.Note.ELE_NOTATIONS_TIED) {
							
						} else if (child.Name == DTD.Note.ELE_NOTATIONS_SLUR) {
							hasSlur = true;
							slurNumber = (string)child.Attribute(DTD.Note.ATTR_NUMBER);
							// Only "start" and "stop" change slurState; any other type keeps the
							// current value, START by default. A missing orientation leaves
							// slurPosition at DOWN.
							if (child.Attribute(DTD.Note.ATTR_TYPE).Value == "start")
								slurState = SLUR_STATE.START;
							else if (child.Attribute(DTD.Note.ATTR_TYPE).Value == "stop")
								slurState = SLUR_STATE.STOP;
							if ((string)child.Attribute(DTD.Note.ATTR_ORIENTATION) == "under")
								slurPosition = SLUR_POSITION.DOWN;
							else if ((string)child.Attribute(DTD.Note.ATTR_ORIENTATION) == "over")
								slurPosition = SLUR_POSITION.UP;
						}
					}
				} else if (ele.Name == DTD.Note.ELE_BEAM) {
					hasBeam = true;
					beamTypeList.Add(ele.Value);
					// Type and number lists run in parallel, so the same index describes the same
					// beam element; a beam without a number counts as beam 1.
					beamNumberList.Add(int.Parse((string)ele.Attribute(DTD.Note.ATTR_NUMBER) ?? "1"));
				} else if (ele.Name == DTD.Note.ELE_LYRIC) {
					XElement child;
					foreach(var node in ele.Nodes()) {
						child = (XElement)node;
						// If a lyric has several text children, the last one's text is kept.
						if(child.Name == DTD.Note.ELE_LYRIC_TEXT) {
							lyricText = child.Value;
							hasLyric = true;
						}
					}
				} else if (ele.Name == DTD.Note.ELE_ACCIDENTAL) {
					accidental = ele.Value;
				}
			}
			return true;
		}

		public Transform transform;
		public XElement _content;
		public Measure parentMeasure;

		public int keyValue;
		public string octave;
		public string step = "";
		public string duration;
		public string alter = "0";
		public string type;
		public string voice;
		public string staff;
		public Stem stem;
		public bool isChord = false;
        public bool isRest = false;
		public bool hasDot = false;

		public bool isTieStop = false;
		
		public bool hasSlur = false;
		public bool hasBeam = false;
		public bool needPrintObject = true;

		public List<string> tieTypeList;
		public SLUR_STATE slurState = SLUR_STATE.START;
		public string slurNumber;
		public SLUR_POSITION slurPosition = SLUR_POSITION.DOWN;
		public List<string> beamTypeList;
		public List<int> beamNumberList;

		public string accidental = "";
		public GameObject drawObj = null;

		public string lyricText;
		public Text lyricObj = null;
		public bool hasLyric = false;
		public int measureNumber = 0;
		public int noteIdInMeasure = 0;
	}

}
