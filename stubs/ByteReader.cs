// Stand-in for NGUI's ByteReader: reads a text asset's "key = value" lines into a dictionary
// (comments starting with "//", empty lines and lines without '=' are skipped; "\n" in a value becomes a newline).
using System.Collections.Generic;
using UnityEngine;

public class ByteReader
{
	readonly string text;

	public ByteReader(TextAsset asset) { text = asset != null && asset.bytes != null ? asset.text : ""; }

	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string raw in text.TrimStart('\uFEFF').Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
