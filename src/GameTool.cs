/*
 * Word-wraps text: words split on single spaces fill each line up to lineLength characters before
 * a '\n' starts the next; for example, "ab cd ef" at 5 gives "ab cd\nef".
 */
using System.Text;

public class GameTool
{
	public static GameTool instance = new GameTool();

	public string CutString(string text, int lineLength)
	{
		StringBuilder lines = new StringBuilder();
		string line = string.Empty;
		foreach(string word in text.Split(' '))
		{
			if(line.Length > 0 && line.Length + 1 + word.Length > lineLength)
			{
				lines.Append(line).Append('\n');
				line = word;
			}
			else
			{
				line = line.Length == 0 ? word : line + " " + word;
			}
		}
		return lines.Append(line).ToString();
	}
}
