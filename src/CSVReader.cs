using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads a table from a TextAsset under Resources. The first row names the columns. A whole number
/// becomes an int, another number a float, anything else the text; an empty cell is string.Empty.
/// </summary>
public class CSVReader {

	public static List<Dictionary<string, object>> Read(string file){
		var list = new List<Dictionary<string, object>>();
		TextAsset data = Resources.Load<TextAsset>(file);
		string[] lines = data.text.Replace("\r", "").Split('\n');
		if(lines.Length <= 1){
			return list;
		}
		string[] header = lines[0].Split(',');
		for(int i = 1; i < lines.Length; i++){
			if(lines[i] == string.Empty){
				continue;
			}
			string[] values = lines[i].Split(',');
			var entry = new Dictionary<string, object>();
			for(int j = 0; j < header.Length && j < values.Length; j++){
				string value = values[j];
				int n;
				float f;
				if(int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)){
					entry[header[j]] = n;
				} else if(float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)){
					entry[header[j]] = f;
				} else {
					entry[header[j]] = value;
				}
			}
			list.Add(entry);
		}
		return list;
	}
}
