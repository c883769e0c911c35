/*
 * Covers the data layer: CSV tables read through DataManager, JSON tables, DataUtil parsing,
 * Localization and its language tables, and the loading image chosen by language.
 */
using FormatException = System.FormatException;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TableTests
{
    [Fact]
    public void ReadCSVTableKeysRowsByFirstColumnAndDropsShortRows()
    {
        string data = Game.UseData();
        // Row one names the columns and row two gives their types. Data rows are keyed by ID, and
        // "3,short" has too few cells, so it is dropped.
        Game.Write(data + "/Resources/tbl/items.csv", "ID,Name,Pos\r\nint,string,vec\r\n1,sword,1 2 3\r\n2,shield,0 0 1\r\n3,short\r\n");
        CSVTable t = AppFacade.Instance.GetManager<DataManager>().ReadCSVTable("tbl/items") as CSVTable;

        Assert.Equal(new[] { "1", "2" }, new List<string>(t.ItemList.Keys));
        Assert.Equal("shield", t.GetValue("2", "Name"));
        Assert.Equal("sword", t.GetItem("1")["Name"]);
        Assert.Equal(new Vector3(1, 2, 3), t.GetVector3("1", "Pos"));
        // An unknown column yields Vector3.zero.
        Assert.Equal(Vector3.zero, t.GetVector3("1", "None"));
        Assert.Null(t.GetValue("3", "Name"));

        Assert.Null(AppFacade.Instance.GetManager<DataManager>().ReadCSVTable("tbl/none"));
        // A missing table returns null and logs its name.
        Assert.True(Game.Logged("No This Table: tbl/none"));
    }

    [Fact]
    public void JsonTableFlattensArraysAndSkipsNulls()
    {
        JsonTable t = new JsonTable();
        // Array values are joined with spaces, so [1,2,3] is stored as "1 2 3" and can be read
        // back as a vector. Null values are left out.
        t.BuildTable("{\"1\":{\"pos\":[1,2,3],\"gone\":null,\"name\":\"a\"}}");

        Assert.Equal(new Vector3(1, 2, 3), t.GetVector3("1", "pos"));
        Assert.Equal("1 2 3", t.GetValue("1", "pos"));
        Assert.Equal("a", t.GetValue("1", "name"));
        Assert.False(t.GetItem("1").ContainsKey("gone"));
    }

    [Fact]
    public void DataUtilParsesVectorsBooleansAndColors()
    {
        // Two parts do not make a vector, so the result is zero.
        Assert.Equal(Vector3.zero, DataUtil.GetVector3("1 2", ' '));
        // "-1" reads as true, "0" as false, and text that is not a number throws FormatException.
        Assert.True(DataUtil.GetBoolean("-1"));
        Assert.False(DataUtil.GetBoolean("0"));
        Color c = Color.white;
        // Parts run from 0 to 255 and are divided by 255: 255 gives 1 and 51 gives 0.2. Alpha is 1
        // afterwards.
        DataUtil.GetColor("255 0 51", ' ', ref c);
        Assert.Equal(1f, c.r);
        Assert.Equal(0.2f, c.b, 3);
        Assert.Equal(1f, c.a);
        // With too few parts the colour becomes white times 210/255 (about 0.824), alpha included.
        DataUtil.GetColor("1 2", ' ', ref c);
        Assert.Equal(Color.white * 210 / 255, c);
        Assert.Throws<FormatException>(() => DataUtil.GetBoolean("yes"));
    }

    [Fact]
    public void LocalizationAnswersFromTheLanguageTableAndChangesLanguage()
    {
        GameObject root = Game.Root;
        Localization loc = AppFacade.Instance.Localization;
        Assert.Equal("你好", loc.GetString("hello"));
        LocalizedText text = new GameObject("Label").AddComponent<LocalizedText>();
        text.text = "hello";
        // Setting an ID as the text shows its translation, and the text follows later language
        // changes.
        Assert.Equal("你好", text.text);

        string data = Game.UseData();
        // The file name is Localization plus the language code; its first two rows are headers.
        Game.Write(data + "/Resources/Localizationen.csv", "ID,EN\nID,EN\nhello,hi\n");
        loc.ChangeLanguage("en");
        Assert.Equal("hi", loc.GetString("hello"));
        Assert.Equal("hi", text.text);
        Assert.Null(loc.GetString("bye"));
        // There is no table for fr, so GetString returns the ID itself. This differs from the null
        // returned above for an ID missing from a loaded table.
        loc.ChangeLanguage("fr");
        Assert.Equal("hello", loc.GetString("hello"));
        // language.txt names de, which has no table, so a new Localization starts without one and
        // echoes IDs.
        Game.Write(data + "/Resources/language.txt", "de");
        Localization noStartTable = new GameObject("Localization").AddComponent<Localization>();
        Assert.Equal("hello", noStartTable.GetString("hello"));
        noStartTable.ChangeLanguage("en");
        Assert.Equal("hi", noStartTable.GetString("hello"));
        Object.DestroyImmediate(noStartTable.gameObject);

        // The real assets hold the cn table again.
        Application.dataPath = Host.FindAssets();
        loc.ChangeLanguage("cn");
        Assert.Equal("你好", loc.GetString("hello"));
        Object.DestroyImmediate(text.gameObject);
    }

    [Fact]
    public void LoadingSpriteFollowsTheLanguagePreference()
    {
        GameObject root = Game.Root;
        Application.dataPath = Host.FindAssets();
        foreach (string lang in new[] { "chinese", "english" })
        {
            PlayerPrefs.SetString("language", lang);
            GameObject go = new GameObject("Loading");
            RawImage img = go.AddComponent<RawImage>();
            go.AddComponent<ChangeLoadingSprite>();
            Player.Frame();
            // chinese picks bgloading01 and english picks bgloading02.
            Assert.Equal(lang == "chinese" ? "bgloading01" : "bgloading02", img.texture.name);
            Object.DestroyImmediate(go);
        }
    }
}
