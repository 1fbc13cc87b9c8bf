using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace MusicXml {
	public class Part {
		private XElement _content;
		private List<Measure> _measureList;
		private string _partID;
		/*!
		@method
		@abstract method.
		@discussion This method converts string format to Part object.
		*/
		public Part(string content) {
			_measureList = new List<Measure> ();
			_content = XElement.Parse (content);
			_ParsePart();
		}
		/*!
		@method
		@abstract method.
		@return string format for partID.
		@discussion user get partID information through the method.
		*/
		public string GetPartID() {
			return _partID;
		}
		/*!
		@method
		@abstract method
		@return list of measure in object format.
		@discussion each measure's content.
		*/
		public List<Measure> GetMeasureList() {
			return _measureList;
		}
		
		bool _ParsePart() {
			Debug.Log (_content.Attribute (DTD.Part.ATTR_ID));
			_partID = _content.Attribute (DTD.Part.ATTR_ID).Value;
			Measure prevMeasure = null;
			foreach (var ele in _content.Elements ()) {
				if (ele.Name == DTD.Part.ELE_MEASURE) {
					Measure m = new Measure (ele.ToString (), prevMeasure);
					_measureList.Add (m);
					prevMeasure = m;
				}
			}
			if (prevMeasure != null) 
				prevMeasure.stopOctave = true;
			return true;
		}

	}
}
