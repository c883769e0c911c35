/*
 * Reads a named text through ResourceManager and parses it into a CSVTable, returning null when
 * the text is missing or parsing fails.
 */
using UnityEngine;

public class DataManager : Manager 
{
	public Table ReadCSVTable(string strName) {
		string strText = AppFacade.Instance.GetManager<ResourceManager> ().LoadText (strName);
		if (strText == null) {
			AppFacade.Instance.LogMgr.LogError ("Read Table Error ,No This Table: " + strName);
			return null;
		}
		CSVTable kTable = new CSVTable ();
		if (!kTable.BuildTable (strText)) {
			return null;
		}
		return kTable;
	}


}
