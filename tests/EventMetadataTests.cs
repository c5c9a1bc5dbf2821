/*
 * Checks the server-event metadata that resulevalext declares, by building the page, calling
 * InitializeDynEvents and reading one metadata text per event. Objects splits that text into its
 * top-level brace or bracket groups. Entries pulls the braced entries of a named iparms or oparms
 * list as space-free strings. The facts then compare those strings within and across events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GeneXus.Programs;
using Xunit;

public class EventMetadataTests
{
	/// <summary>
	/// The first fact compares these names with the declared keys after sorting both, so order is
	/// free but a missing or extra name fails.
	/// </summary>
	static readonly string[] EventNames = { "REFRESH", "GRDESCALAS.LOAD", "'MODIFICAR'", "ENTER", "'CANCELAR'",
		"HELPESCALACONDUCTA.CLICK", "VALIDV_EVFECINI", "VALIDV_EVFECFIN", "VALIDV_EVINGINI", "VALIDV_EVINGFIN",
		"VALIDV_EVAUTEDFECING", "VALIDV_EVAUTEHFECING", "VALIDV_EVFEC", "VALIDV_EEGID1",
		"VALIDV_EVULTFECMODEVALUADO", "NULL" };

	static IDictionary<string, string> Declared()
	{
		// A fresh page per call, since setEventMetadata appends to text already stored under a
		// name and a reused page would double each event.
		var page = new resulevalext();
		page.InitializeDynEvents();
		return page.EventMetadata;
	}

	// Splits an event's text into its top-level objects, failing unless braces and brackets balance.
	static List<string> Objects(string text)
	{
		var objects = new List<string>();
		int depth = 0, start = 0;
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			// A quote toggles skipping, so braces inside quoted text leave depth unchanged.
			if (c == '\'') quoted = !quoted;
			else if (quoted) continue;
			else if (c == '{' || c == '[') { if (depth++ == 0) start = i; }
			else if (c == '}' || c == ']')
			{
				Assert.True(--depth >= 0, text);
				if (depth == 0) objects.Add(text.Substring(start, i - start + 1));
			}
		}
		// An opener left unclosed keeps depth above zero and fails here.
		Assert.Equal(0, depth);
		return objects;
	}

	/// <summary>
	/// The lazy match ends at the first closing bracket, and a missing list gives an empty group
	/// and so an empty result.
	/// </summary>
	static List<string> Entries(string obj, string list) =>
		Regex.Matches(Regex.Match(obj, list + @":\[(.*?)\]").Groups[1].Value, @"\{[^{}]*\}")
			.Cast<Match>().Select(m => m.Value.Replace(" ", "")).ToList();

	static IEnumerable<string> AllObjects() => Declared().Values.SelectMany(Objects);

	static string Only(string eventName) => Assert.Single(Objects(Declared()[eventName]));

	[Fact]
	public void DeclaresEveryServerEventAsCompleteMetadata()
	{
		var declared = Declared();
		Assert.Equal(EventNames.OrderBy(n => n), declared.Keys.OrderBy(n => n));
		foreach (var text in declared.Values)
		{
			var objects = Objects(text);
			Assert.NotEmpty(objects);
			// Objects drops text outside any group, so this equality proves the text holds nothing
			// else.
			Assert.Equal(text, string.Concat(objects));
			Assert.All(objects, obj => Assert.Matches(@"^\{handler:'\w+',iparms:\[.*\],oparms:\[.*\]\}$", obj));
		}
		var handlers = declared.Values.SelectMany(Objects).Select(obj => Regex.Match(obj, @"handler:'(\w+)'").Groups[1].Value).ToList();
		Assert.Equal(handlers.Distinct(), handlers);
	}

	[Fact]
	public void CheckboxesArePostedAndReturnedByEveryEvent()
	{
		foreach (var obj in AllObjects())
			foreach (var list in new[] { "iparms", "oparms" })
			{
				Assert.Contains(Entries(obj, list), e => e.Contains("fld:'vEVPOSTULADO'"));
				Assert.Contains(Entries(obj, list), e => e.Contains("fld:'vEVFEEDBACK'"));
			}
	}

	[Fact]
	public void ModeEventsKeepTheControlStateInStep()
	{
		string modify = Only("'MODIFICAR'"), cancel = Only("'CANCELAR'");
		Assert.Equal(Entries(modify, "iparms"), Entries(cancel, "iparms"));
		Assert.Equal(Entries(modify, "oparms"), Entries(cancel, "oparms"));
		var refreshed = Entries(Only("REFRESH"), "oparms");
		// Except is a set difference: every entry REFRESH returns must also be returned by
		// MODIFICAR and by ENTER.
		Assert.Empty(refreshed.Except(Entries(modify, "oparms")));
		Assert.Empty(refreshed.Except(Entries(Only("ENTER"), "oparms")));
	}

	[Fact]
	public void RefreshPostsTheModeButNeverReturnsIt()
	{
		string refresh = Only("REFRESH");
		Assert.Contains(Entries(refresh, "iparms"), e => e.Contains("fld:'vMODO'"));
		Assert.DoesNotContain(Entries(refresh, "oparms"), e => e.Contains("fld:'vMODO'"));
	}

	[Fact]
	public void HashedValuesAreHashedInEveryEvent()
	{
		var flags = AllObjects().SelectMany(obj => Entries(obj, "iparms").Concat(Entries(obj, "oparms")))
			.Where(e => e.Contains("fld:"))
			.GroupBy(e => Regex.Match(e, @"fld:'(\w+)'").Groups[1].Value, e => e.Contains("hsh:true"));
		Assert.All(flags, field => Assert.Single(field.Distinct()));
	}

	[Theory]
	[InlineData("GRDESCALAS.LOAD")]
	[InlineData("HELPESCALACONDUCTA.CLICK")]
	public void CompetenceRowEventsPostTheCurrentRowOfGrid122(string eventName)
	{
		var posted = Entries(Only(eventName), "iparms");
		Assert.Contains(posted, e => e.Contains("fld:'vSDTRESEVAL'") && e.Contains("grid:122"));
		Assert.Contains(posted, e => e.Contains("av:'nGXsfl_122_idx'") && e.Contains("grid:122"));
	}
}
