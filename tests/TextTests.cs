/*
 * Checks localization coverage two ways. KeysTheCodeUses collects keys by scanning the source for
 * literal Localization.Get and Exists calls and by building names from enums and quick boost IDs,
 * and every one of them must have non-empty English and German text. The screen tests walk through
 * windows and fail if any line of the dump ends in text shaped like an unresolved key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game's data and texts.
public class TextTests
{
	/// <summary>
	/// Matches a dump line whose value after ": " is a capitalized word containing an underscore,
	/// such as Tut_01_WorldMap; Multiline makes $ match at each line end.
	/// </summary>
	static readonly Regex RawKey = new Regex(@": [A-Z][A-Za-z0-9]*_[A-Za-z0-9_]+$", RegexOptions.Multiline);

	static IEnumerable<string> KeysTheCodeUses()
	{
		// Climbs up from the test binaries until a folder holds Game.slnx, then reads the source
		// under its src folder.
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.slnx")))
			root = Path.GetDirectoryName(root);
		foreach (string file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs"))
			foreach (Match m in Regex.Matches(File.ReadAllText(file), @"Localization\.(?:Get|Exists)\(""([^""]+)""\s*[,)]"))
				yield return m.Groups[1].Value;
		// Skip(1) leaves out the first LocationTypes name.
		foreach (string location in Enum.GetNames(typeof(Database.LocationTypes)).Skip(1))
			yield return location;
		foreach (string location in Enum.GetNames(typeof(Database.LocationTypes)).Skip(1))
			yield return "FlavorText_" + location;
		foreach (string product in Enum.GetNames(typeof(Database.Products)))
			yield return "Product_" + product;
		foreach (string requirement in Enum.GetNames(typeof(BoostBase.RequirementType)))
			yield return "QuestReq_" + requirement;
		foreach (string reward in Enum.GetNames(typeof(BoostBase.RewardType)))
			yield return "Reward_" + reward;
		foreach (QuickBoost boost in Database.Instance.GetQuickBoosts())
			yield return boost.m_ID + "_Description";
	}

	[Fact]
	public void EveryKeyTheCodeUsesHasAnEnglishAndAGermanText()
	{
		Play.Start("keys");
		List<string> keys = KeysTheCodeUses().Distinct().ToList();
		foreach (string language in new[] { "English", "German" })
		{
			Localization.language = language;
			Assert.Equal(language, Localization.language);
			// Comparing against an empty array makes a failure list every missing or empty key.
			Assert.Equal(new string[0], keys.Where(key => !Localization.Exists(key) || Localization.Get(key).Length == 0).ToArray());
		}
		// English is restored so that later tests see English texts.
		Localization.language = "English";
	}

	[Fact]
	public void TheBuyLocationWindowShowsEachLocationWithItsFourProducts()
	{
		Player player = Play.NewGame("buywindow");
		// The eight buyable locations, each of which is checked for four products.
		foreach (Database.LocationTypes location in new[] { Database.LocationTypes.Lumberyard, Database.LocationTypes.Farm, Database.LocationTypes.Mine,
			Database.LocationTypes.Quarry, Database.LocationTypes.Furnace, Database.LocationTypes.Blacksmith, Database.LocationTypes.Workshop, Database.LocationTypes.Jeweler })
		{
			player.Tap(Play.Map + location + "/m_BuyLocationButton", null, null);
			string screen = player.Show();
			string window = "UIRoot/ScreenSystem/BuyLocationWindow/";
			Assert.Contains(window + "m_LocationName: " + Database.GetLocationName(location), screen);
			Assert.Contains(window + "m_LocationDescription: " + Database.GetLocationDescription(location), screen);
			// The price is cast to ulong for FormatMoneyString and must match the label exactly.
			Assert.Contains(window + "m_LocationCost: " + Gameplay.FormatMoneyString((ulong)Database.Instance.GetLocationPrice(location)), screen);
			List<Database.Products> products = Database.Instance.GetProductListForDepartment(location);
			Assert.Equal(4, products.Count);
			for (int i = 0; i < 4; i++)
			{
				// The dump shows each product slot as its sprite name in brackets, in the order
				// given by GetProductListForDepartment.
				Assert.Contains(window + "m_Product" + (i + 1) + "Texture [" + Database.Instance.GetProductSpriteName(products[i]) + "]", screen);
				// The product name is checked on the window's component, because the dump line
				// shows only the texture.
				Assert.Equal(Database.Instance.GetProductName(products[i]), ScreenSystem.Instance.m_BuyLocationWindow.m_Products[i].m_Text);
			}
			Assert.DoesNotMatch(RawKey, screen);
			player.Tap("UIRoot/ScreenSystem/BuyLocationWindow", "OnCancel", null);
			player.Command("wait 2");
		}
	}

	[Fact]
	public void NoScreenShowsARawKeyInEnglishOrGerman()
	{
		foreach (string language in new[] { "English", "German" })
		{
			// Each language gets a fresh start and is then chosen from the options menu.
			Player player = Play.Start("texts");
			player.Tap(Play.Menu, "OnOptions", null);
			player.Tap("UIRoot/OptionsMenu/m_LanguageButtonContainer/Language_" + language, null, null);
			Assert.DoesNotMatch(RawKey, player.Show());
			player.Tap("UIRoot/OptionsMenu", "OnClose", null);
			player.Command("wait 2");
			Assert.DoesNotMatch(RawKey, player.Show());

			player.Tap(Play.Menu, "OnPlay", null);
			player.Command("wait 1");
			Assert.DoesNotMatch(RawKey, player.Show());
			foreach (string location in new[] { "City", "Castle", "Princess", "Homestead" })
			{
				player.Tap(Play.Map + location + "/m_EnterLocationButton", null, null);
				Assert.DoesNotMatch(RawKey, player.Show());
				player.Tap("UIRoot/BottomMenu", "OnHelp", null);
				Assert.DoesNotMatch(RawKey, player.Show());
				player.Tap("UIRoot/BottomMenu", "OnBack", null);
				player.Command("wait 2");
			}
			Play.BuyLumberyard(player);
			player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
			// OnEnterBuilding with "0" opens the first building, so its window's texts are checked
			// as well.
			player.Tap("UIRoot/ScreenSystem/LocationScreen", "OnEnterBuilding", "0");
			Assert.DoesNotMatch(RawKey, player.Show());
		}
	}
}
