/*
 * Loads dialog lines from a CSV text asset and indexes them by ID and by character. Load caches
 * one instance per asset so each asset is parsed once. ReloadData rebuilds all three collections
 * from the asset.
 */
using UnityEngine;
using System.Collections.Generic;
using Reign;

public class MQDialogData
{
    public class Line
    {
		public string 		id;
        public MQCharacter.Character 	character;
        public string		text;
        public string		audioFilename;
        public string		comment;
    }

    private TextAsset   _textAsset;

    private List<Line>                      _lines = new List<Line>();
    private Dictionary<string, Line> 		_linesIDIndex = new Dictionary<string, Line>();
    private Dictionary<MQCharacter.Character, List<Line>> 	_linesCharIndex = new Dictionary<MQCharacter.Character, List<Line>>();
    
    protected MQDialogData(TextAsset asset)
    {
        _textAsset = asset;
        
        ReloadData();
    }

    private static Dictionary<TextAsset, MQDialogData> _assetCache = new Dictionary<TextAsset, MQDialogData>();
    public static MQDialogData Load(TextAsset asset)
    {
        MQDialogData dialogData;
        
        if(!_assetCache.TryGetValue(asset, out dialogData))
        {
            dialogData = new MQDialogData(asset);
            _assetCache.Add(asset, dialogData);
        }
        
        return dialogData;
    }
    
    public void ReloadData()
    {
        _lines.Clear();
        _linesIDIndex.Clear();
		_linesCharIndex.Clear ();
        
        if(_textAsset == null)
        {
            return;
        }

		List<Dictionary<string, object>> rows = TTCSVFile.Read(_textAsset);
        
        for(int i = 0; i < rows.Count; i++)
        {
            Dictionary<string, object> row = rows[i];
            
            Line dialogLine = new Line();
            
			dialogLine.id = "" + row["ID"];

			dialogLine.text = (string)row["LINE"];
			dialogLine.audioFilename = (string)row["AUDIO"];
			dialogLine.comment = (string)row["COMMENTS"];
            
			MQCharacter.Character character;
			// TryParse is case-sensitive and leaves the default value when parsing fails. Numeric
			// text parses even to values outside the enum; IsDefined keeps those out of
			// dialogLine.character, but the character index below still files the line under the
			// parsed value.
			System.Enum.TryParse((string)row["CHARACTER"], out character);

			if (System.Enum.IsDefined (typeof(MQCharacter.Character), character)) {
				dialogLine.character = character;
			}
            
            _lines.Add(dialogLine);
			// Add throws on a duplicate ID, which stops the reload partway through.
			_linesIDIndex.Add(dialogLine.id, dialogLine);
			List<Line> lines = null;
			if (!_linesCharIndex.TryGetValue (character, out lines)) {
				lines = new List<Line> ();
				_linesCharIndex.Add (character, lines);
			}
			lines.Add (dialogLine);
        }
    }
    
    public List<Line> GetAllLines()
    {
        return _lines;
    }
    
	/// <summary>
	/// Returns null for a character with no lines. Otherwise it returns the index's own list, not a
	/// copy.
	/// </summary>
	public List<Line> GetAllLinesForCharacter(MQCharacter.Character character)
    {
		List<Line> lines = null;
		_linesCharIndex.TryGetValue (character, out lines);

		return lines;
    }
    
    /// <summary>
    /// Returns null for an unknown ID; MQDialog logs such lines and skips them.
    /// </summary>
    public Line GetLineForID(string id)
    {
		Line line = null;
        _linesIDIndex.TryGetValue(id, out line);

		return line;
    }

}
