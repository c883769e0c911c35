/*
 * Holds tables parsed from CSV or JSON text as rows keyed by a row id, each row mapping column
 * names to string values. Both table kinds answer the same lookups. They return null for a missing
 * row or column, and a zero vector when a vector cell is absent; vector cells are three
 * space-separated numbers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common base of the tables DataManager reads.
/// </summary>
public class Table
{
}

public class CSVTable : Table
{
	public Dictionary<string, Dictionary<string, string>> ItemList
	{
		get { return m_kDataList; }
	}

	protected Dictionary<string, Dictionary<string, string>> m_kDataList = new Dictionary<string, Dictionary<string, string>> ();

	public bool BuildTable (string strContent)
	{
		// The first line names the columns; the second is never read, and data starts at the
		// third.
		strContent = strContent.Replace ("\r", string.Empty);
		string[] lines = strContent.Split ('\n');
		if (lines.Length == 0) {
			AppFacade.Instance.LogMgr.Log("Read table error, key line is invalid");
			return false;
		}
		string[] keys = lines [0].Split (',');
		int iHeadKeyCount = keys.Length;
		if (iHeadKeyCount <= 0) {
			AppFacade.Instance.LogMgr.Log("Read table error, no head Keys");
			return false;
		}
		for (int i = 2; i < lines.Length; i++) {
			// Splits on every comma with no quoting; a line with fewer fields than the header is
			// skipped, such as a blank one when there are two or more columns, and extra fields
			// are dropped.
			string[] tokens = lines [i].Split (',');
			if (tokens.Length < iHeadKeyCount) {
				continue;
			}
			string columnZero = tokens [0];
			Dictionary<string, string> kRowData = new Dictionary<string, string> ();

			for (int j = 0; j < iHeadKeyCount; j++) {
				// A repeated header name makes Add throw here, and a repeated first-column value
				// throws at the row Add below.
				kRowData.Add (keys [j], tokens [j]);
			}
			m_kDataList.Add (columnZero, kRowData);
		}
		return true;
	}

	public Dictionary<string, string> GetItem (string strKey)
	{
		if (m_kDataList.ContainsKey (strKey)) {
			return m_kDataList [strKey];
		}
		return null;
	}

	public string GetValue (string strItemKey, string strValKey)
	{
		if (m_kDataList.ContainsKey (strItemKey)) {
			Dictionary<string, string> kItemData = m_kDataList [strItemKey];
			if (kItemData.ContainsKey (strValKey)) {
				return kItemData [strValKey];
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Example: a cell "1 2.5 0" gives (1, 2.5, 0); a cell that doesn't split into three parts
	/// gives zero.
	/// </summary>
	public Vector3 GetVector3 (string strItemKey, string strValKey)
	{
		Vector3 kVec3;
		kVec3 = new Vector3 ();

		if (m_kDataList.ContainsKey (strItemKey)) {
			Dictionary<string, string> kItemData = m_kDataList [strItemKey];
			if (kItemData.ContainsKey (strValKey)) {
				kVec3 = DataUtil.GetVector3 (kItemData [strValKey], ' ');
			}
		}
		return kVec3;
	}
}

public class JsonTable : Table
{
	public Dictionary<string, Dictionary<string, string>> ItemList
	{
		get { return m_kDataList; }
	}

	protected Dictionary<string, Dictionary<string, string>> m_kDataList = new Dictionary<string, Dictionary<string, string>> ();

	public bool BuildTable (string strContent)
	{
		// Each top-level key becomes a row and each key of its object a column; null values are
		// left out.
		LitJson.JsonData data = LitJson.JsonMapper.ToObject (strContent);
		foreach (string idx in data.Keys) {
			string firstkey = idx.ToString ();
			LitJson.JsonData rowItem = data [firstkey];

			Dictionary<string, string> kRowData = new Dictionary<string, string> ();
			foreach (string id in rowItem.Keys) {
				string secondkey = id.ToString ();
				LitJson.JsonData valueItem = rowItem [secondkey];
				if (valueItem == null) {
					continue;
				}
				// Arrays are joined with single spaces so GetVector3 can read them, with a null or
				// empty element written as "null": [1, 2, 3] becomes "1 2 3".
				if (valueItem.IsArray) {
					string strValue = string.Empty;
					for (int i = 0; i < valueItem.Count; i++) {
						string subValue = null == valueItem [i] ? null : valueItem [i].ToString ();
						if (string.IsNullOrEmpty (subValue)) {
							strValue += "null";
						} else {
							strValue += subValue;
						}
						if (i < valueItem.Count - 1) {
							strValue += " ";
						}
					}
					kRowData.Add (secondkey, strValue);
				} else {
					kRowData.Add (secondkey, valueItem.ToString ());
				}
			}
			m_kDataList.Add (firstkey, kRowData);
		}
		return true;
	}

	public Dictionary<string, string> GetItem (string strKey)
	{
		if (m_kDataList.ContainsKey (strKey)) {
			return m_kDataList [strKey];
		}
		return null;
	}

	public string GetValue (string strItemKey, string strValKey)
	{
		if (m_kDataList.ContainsKey (strItemKey)) {
			Dictionary<string, string> kItemData = m_kDataList [strItemKey];
			if (kItemData.ContainsKey (strValKey)) {
				return kItemData [strValKey];
			}
			return null;
		}
		return null;
	}

	public Vector3 GetVector3(string strItemKey, string strValKey) {
		Vector3 kRes = new Vector3 ();
		if (m_kDataList.ContainsKey (strItemKey)) {
			Dictionary<string, string> kItemData = m_kDataList [strItemKey];
			if (kItemData.ContainsKey (strValKey)) {
				kRes = DataUtil.GetVector3 (kItemData [strValKey], ' ');
			}
		}
		return kRes;
	}


}
