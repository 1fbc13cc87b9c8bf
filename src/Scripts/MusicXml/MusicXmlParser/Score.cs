/*
 * Loads a MusicXML score-partwise document and exposes its parts, title, instrument and timing.
 * loadxml walks the root's children, building a Part for each part element and taking the title
 * and instrument name from the header elements. The constructor then copies the beat type and
 * divisions of the first measure of the first part. Most getters also read that first part and
 * first measure, so a usable score needs at least one part with at least one measure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace MusicXml {
	public class Score {
		private string  _title;
		private int _measureCnt;
		private XmlDocument _musicXml;
		private List<Part> _partList;
		private int _beatType;
		private string _divisions;
		private float _beatsPerMinute = 0;
		private string _instrumentName = "piano";
		private string _instrumentType = "note";

		public Score(string xmlContent) {
			_partList = new List<Part> ();
			loadxml (xmlContent);		
			// Runs after loadxml has filled _partList; indexing throws if the document yielded no
			// part or the first part has no measure.
			_beatType = _partList[0].GetMeasureList()[0].beatType;
			_divisions = _partList[0].GetMeasureList()[0].divisions;
		}


		public string InstrumentType {
			get {
				return _instrumentType;
			}
		} 

		public string InstrumentName {
			get {
				return _instrumentName;
			}
		} 

		public int BeatType {
			get {
				return _beatType;
			}

		}
		public int Divisions {
			get {
				// Parsed again on each call from the string copied in the constructor.
				return int.Parse(_divisions);
			}

		}
							   
		bool loadxml(string xmlContent) {
		
			_musicXml = new XmlDocument ();
			// With no resolver, external resources the document refers to, such as a DTD, are not
			// fetched while loading.
			_musicXml.XmlResolver = null;
			_musicXml.LoadXml (xmlContent);
			XmlNodeList nl = _musicXml.ChildNodes;
			foreach(XmlNode xml in nl) {
				if (xml.Name == "score-partwise") {
					XmlNodeList it = xml.ChildNodes;
					foreach(XmlNode item in it) {
						if (item.Name == "part") {
							AddPart (new Part (item.OuterXml));
						}
						// movement-title and work-title write the same field, so whichever comes
						// later in document order is kept.
						if(item.Name == DTD.Score.ELE_MOVEMENTTITLE) {
							_title = item.InnerText;
						}
						if (item.Name == DTD.Score.ELE_WORK) {
							XmlNodeList work = item.ChildNodes;
							foreach (XmlNode workItem in work) {
								if (workItem.Name == DTD.Score.ELE_WORKTITLE) {
									_title = workItem.InnerText;
								}							
							}
						}
						//part-list下會產生xml的基本資訊
						if (item.Name == DTD.Score.ELE_PART_LIST) {
							XmlNodeList partL = item.ChildNodes;
							foreach (XmlNode partItem in partL) {
							    //score-part指出樂器的詳細資訊								
								if (partItem.Name == DTD.Score.ELE_SCORE_PART) {
									XmlNodeList scorePart = partItem.ChildNodes;
									foreach(XmlNode scorePartItem in scorePart) {
									    //score-instrument出樂器的詳細種類								
										if (scorePartItem.Name == DTD.Score.ELE_SCORE_INSTRUMENT) {
											XmlNodeList instrument = scorePartItem.ChildNodes;
											foreach (XmlNode instrumentItem in instrument) {
											//得到樂器名稱
												if (instrumentItem.Name == DTD.Score.ELE_INSTRUMENT_NAME) {
													_instrumentName = instrumentItem.InnerText;
													// Each instrument-name overwrites the last, so the
													// final one in the part list wins; a ukulele
													// switches the type to "tab" and nothing switches it
													// back.
													if(_instrumentName == DTD.Score.ELE_VALUE_UKULELE)
														_instrumentType = "tab";		
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}				
			return true;
		}

		public void AddPart(Part item) {
			_partList.Add (item);
			// The measure count always comes from the first part, whichever part is being added.
			_measureCnt = _partList [0].GetMeasureList ().Count;
		}

		public Part GetPart(int partID) {
			// Part numbers are 1-based: with two parts, GetPart(2) returns index 1, while
			// GetPart(0) and GetPart(3) return null.
			if (_partList.Count < partID || partID == 0)
				return null;
			else
				return _partList [partID - 1];
		}

		public List<Part> GetPartList() {
			return _partList;
		}

		public int GetMeasureCnt() {
			return _measureCnt;
		}

		public void SetTitle(string title) {
			_title = title;
		}

		public string GetTitle() {
			return _title;
		}

		public void SetBeatsPerMinute(float beats) {
			// Only values in (0, 240] are stored; anything else is ignored and the previous value
			// stays.
			if (beats <= 0 || beats > 240)
				return;
			_beatsPerMinute = beats;

		}

		public float GetBeatsPerMinute() {
			// A set or cached value wins; otherwise the first measure with a tempo in the first
			// part supplies it as an integer, and 72 is used when none is found; the result is
			// cached, so later calls return it without scanning.
			if (_beatsPerMinute > 0)
				return _beatsPerMinute;
			foreach (Measure item in _partList[0].GetMeasureList()) {
				if (item.hasTempo) {
					_beatsPerMinute = int.Parse (item.beatPerMinute);
					break;
				}
			}
			if (Mathf.Abs (_beatsPerMinute) < 0.1)
				_beatsPerMinute = 72;
			return _beatsPerMinute;
		}

		public List<ClefInfo> GetClefInfo() {
			return _partList[0].GetMeasureList()[0].clefs;
		}

		public int GetStaves() {
			return _partList [0].GetMeasureList () [0].staves;
		} 

		public int GetFirstMeasureNumber() {
			return _partList [0].GetMeasureList () [0].MeasureNumber;
		}

		public int GetFirstMeasureBeats() {
			return _partList [0].GetMeasureList()[0].beats;
		}
	}
}
