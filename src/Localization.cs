/*
 * Looks up localized strings in a CSV table whose rows are keyed by string key and whose columns
 * are language codes.
 */
using UnityEngine;


public class Localization : Manager {

	private string m_strLanguage = "cn";
	private bool m_bValid = false;
	private string m_strLocalization = "Localization";

	private CSVTable m_CSVTblData;
	private DataManager m_kDataMgr;

	public Localization ()
	{
	}

	void Awake() {
		m_kDataMgr = AppFacade.Instance.GetManager<DataManager> ();
		if (null == m_kDataMgr) {
			return;
		}
		// The language text picks both the table and the column: "en" reads table "Localizationen"
		// and looks up column "EN".
		m_strLanguage = AppFacade.Instance.ResMgr.LoadText ("language");
		m_strLanguage = m_strLanguage.ToUpper ();
		m_CSVTblData = m_kDataMgr.ReadCSVTable (m_strLocalization + m_strLanguage.ToLower()) as CSVTable;
		if (m_CSVTblData == null) {
			return;
		}
		m_bValid = true;
	}

	public string GetString(string strKey) {
		if (!m_bValid || m_CSVTblData == null) {
			return strKey;
		}
		// Returns null, not the key, when the table is loaded but lacks the key or the language
		// column.
		return m_CSVTblData.GetValue (strKey, m_strLanguage);
	}

	public void ChangeLanguage(string strLanguage) {
		strLanguage = strLanguage.ToUpper ();
		if (string.Compare (strLanguage, m_strLanguage) == 0) {
			return;
		}
		m_strLanguage = strLanguage;
		// A failed load leaves the table null, so GetString returns keys.
		m_CSVTblData = m_kDataMgr.ReadCSVTable (m_strLocalization + m_strLanguage.ToLower()) as CSVTable;
		m_bValid = m_CSVTblData != null;
	}

}
