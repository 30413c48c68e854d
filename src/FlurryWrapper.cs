/*
 * Sends gameplay, purchase, ad and onboarding analytics events to the TORVONO.FlurryAnalytics
 * singleton, or prints them to the Unity console instead. Unity calls Awake when the component's
 * object loads. Awake keeps that object alive across scene loads and, if the static IsEnabled flag
 * is set at that moment, sets the app version and starts a session. Each static Log method either
 * sends a bare event name or first turns its arguments into a string-to-string dictionary of named
 * parameters. Every Log method reads IsEnabled again at call time, so changing the flag after
 * Awake switches sends to console prints without ending a session that has already started.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// Wrapper class for sending stats to Flurry
public class FlurryWrapper : MonoBehaviour
{
	// If disabled, SetAppVersion and StartSession are never called
	public static bool IsEnabled = true;


	// Called when this module is initialised (Before Start)
	private void Awake ()
	{
		// The object is marked persistent before the IsEnabled check, so it survives scene changes
		// even when analytics are off.
		DontDestroyOnLoad(this.gameObject);

		// IsEnabled is read only once here during startup, so it must be set false before this
		// component wakes to keep the session from starting.
		if (!IsEnabled)
		{
			return;
		}
			
		// The version comes from the player build settings and is set before StartSession runs, so
		// it is in place before the session opens.
		TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.SetAppVersion(Application.version);
		// Starts the session with two key strings and a true flag; the static Log methods below
		// reach the same singleton Instance without checking that this call ran.
		TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.StartSession("YOUR_FLURRY_API_KEY_1", "YOUR_FLURRY_API_KEY_2", true);
	}

	/// <summary>
	/// Builds ten named parameters from one mission result and sends them as the "PlayedMission"
	/// event. The strings primaryWeaponUsed and secondaryWeaponUsed have ToString called on them,
	/// so passing null throws NullReferenceException. That happens while the dictionary is built,
	/// before IsEnabled is checked, so it throws in console-only mode as well.
	/// </summary>
	public static void	LogPlayedMission( int missionNumber, int xpLevel, bool success, string primaryWeaponUsed, string secondaryWeaponUsed, float zombiesKilled, float headshots, float killedWithScope, int timesPlayed, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "MissionNumber", 		missionNumber.ToString() );
		eventParams.Add( "XPLevel", 			xpLevel.ToString() );
		// Booleans become "1" or "0" in the parameters, while the console branch prints them as
		// True or False.
		eventParams.Add( "Success", 			success ? "1":"0" );
		eventParams.Add( "PrimaryWeaponUsed", 	primaryWeaponUsed.ToString() );
		eventParams.Add( "SecondaryWeaponUsed", secondaryWeaponUsed.ToString() );
		// F2 gives two decimal places in the current culture, so 12.5f becomes "12.50", and it can
		// become "12,50" where the culture uses a decimal comma.
		eventParams.Add( "ZombiesKilled", 		zombiesKilled.ToString("F2") );
		eventParams.Add( "Headshots", 			headshots.ToString("F2") );
		eventParams.Add( "KilledWithScope", 	killedWithScope.ToString("F2") );
		eventParams.Add( "TimesPlayed", 		timesPlayed.ToString() );
		eventParams.Add( "Payer", 				payer ? "1":"0" );

		// The dictionary is always built, but it is only used when sending; the console branch
		// formats its own line from the raw arguments.
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PlayedMission", eventParams);
		}
		else
		{
			// zombiesKilled is concatenated with default float text, while headshots and
			// killedWithScope use F2. For example, 3f prints as "3" in the first position and as
			// "3.00" in the later two.
			print( "Flurry PlayedMission:" + 
				missionNumber + ", " +
				xpLevel + ", " +
				success + ", " + 
				primaryWeaponUsed + ", " +
				secondaryWeaponUsed + ", " +
				zombiesKilled + ", " +
				headshots.ToString("F2") + ", " +
				killedWithScope.ToString("F2") + ", " +
				timesPlayed + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Sends under the event name "UnlockedLevel" and puts the location number under the key
	/// "Location". The float XP values use default ToString, so 1234.5f becomes "1234.5" and 2000f
	/// becomes "2000", with no fixed decimals.
	/// </summary>
	public static void LogUnlockedLocation( int location, int xpLevel, float xpOverall, float xpGeneratedMissions, float xpGeneratedCrates, float xpGeneratedUpgrades, float xpGeneratedChallenges, int totalMissionsPlayed, bool payer)
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Location", 				location.ToString() );
		eventParams.Add( "XPLevel", 				xpLevel.ToString() );
		eventParams.Add( "XPOverall", 				xpOverall.ToString() );
		eventParams.Add( "XPGeneratedMissions", 	xpGeneratedMissions.ToString() );
		eventParams.Add( "XPGeneratedCrates", 		xpGeneratedCrates.ToString() );
		eventParams.Add( "XPGeneratedUpgrades", 	xpGeneratedUpgrades.ToString() );
		eventParams.Add( "XPGeneratedChallenges", 	xpGeneratedChallenges.ToString() );
		eventParams.Add( "TotalMissionsPlayed", 	totalMissionsPlayed.ToString() );
		eventParams.Add( "Payer", 					payer ? "1":"0" );

		if( IsEnabled )
		{
			// The event name here differs from the method name; dashboards that filter on event
			// names must use "UnlockedLevel".
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("UnlockedLevel", eventParams);
		}
		else
		{
			print( "Flurry UnlockedLevel:" + 
				location + ", " +
				xpLevel + ", " +
				xpOverall + ", " + 
				xpGeneratedMissions + ", " +
				xpGeneratedCrates + ", " +
				xpGeneratedUpgrades + ", " +
				xpGeneratedChallenges + ", " +
				totalMissionsPlayed + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Sends "UnlockedWeapon" with seven parameters. creditzUsed and goldUsed are encoded
	/// separately as "1" or "0", so a call with both true reports both. Calling ToString on weapon
	/// makes a null weapon name throw before any send or print.
	/// </summary>
	public static void LogUnlockedWeapon( string weapon, int totalWeaponsUnlocked, int xpLevel, int totalMissionsPlayed, bool creditzUsed, bool goldUsed, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Weapon", 					weapon.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", 	totalWeaponsUnlocked.ToString() );
		eventParams.Add( "XPLevel", 				xpLevel.ToString() );
		eventParams.Add( "TotalMissionsPlayed", 	totalMissionsPlayed.ToString() );
		eventParams.Add( "CreditzUsed", 			creditzUsed ? "1":"0" );
		eventParams.Add( "GoldUsed", 				goldUsed ? "1":"0" );
		eventParams.Add( "Payer", 					payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("UnlockedWeapon", eventParams);
		}
		else
		{
			// The console line carries only weapon, xpLevel, totalMissionsPlayed and payer. It
			// leaves out the unlock count and the two currency flags that the sent event contains.
			print( "Flurry UnlockedWeapon:" + 
				weapon + ", " +
				xpLevel + ", " +
				totalMissionsPlayed + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Sends "WeaponLevelUp" with four parameters; a null weapon throws while the dictionary is
	/// built, whichever branch runs.
	/// </summary>
	public static void LogWeaponLevelUp( string weapon, int xpLevel, int totalMissionsPlayed, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Weapon", 				weapon.ToString() );
		eventParams.Add( "XPLevel", 			xpLevel.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "Payer", 				payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("WeaponLevelUp", eventParams);
		}
		else
		{
			print( "Flurry WeaponLevelUp:" + 
				weapon + ", " +
				xpLevel + ", " +
				totalMissionsPlayed + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Sends "XPLevelUp", where the new level goes under the key "Level" rather than "XPLevel" as
	/// in the other events. The four XP source floats use default float formatting, the same as in
	/// LogUnlockedLocation.
	/// </summary>
	public static void	LogXPLevelUp( int level, int totalMissionsPlayed, float xpGeneratedMissions, float xpGeneratedCrates, float xpGeneratedUpgrades, float xpGeneratedChallenges, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Level", 					level.ToString() );
		eventParams.Add( "TotalMissionsPlayed", 	totalMissionsPlayed.ToString() );
		eventParams.Add( "XPGeneratedMissions", 	xpGeneratedMissions.ToString() );
		eventParams.Add( "XPGeneratedCrates", 		xpGeneratedCrates.ToString() );
		eventParams.Add( "XPGeneratedUpgrades", 	xpGeneratedUpgrades.ToString() );
		eventParams.Add( "XPGeneratedChallenges", 	xpGeneratedChallenges.ToString() );
		eventParams.Add( "Payer", 					payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("XPLevelUp", eventParams);
		}
		else
		{
			print( "Flurry XPLevelUp:" + 
				level + ", " +
				totalMissionsPlayed + ", " +
				xpGeneratedMissions + ", " +
				xpGeneratedCrates + ", " +
				xpGeneratedUpgrades + ", " +
				xpGeneratedChallenges + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Parameterless events call LogEvent with only a name and print a fixed line otherwise; the
	/// methods below that take no arguments follow this same two-branch shape.
	/// </summary>
	public static void	LogOpenedNormalCrate()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("OpenedNormalCrate");
		}
		else
		{
			print( "Flurry OpenedNormalCrate" );
		}
	}


	/// <summary>
	/// Sends "OpenedAdditionalCrate", kept apart from the "OpenedNormalCrate" event so the two
	/// crate kinds are counted separately.
	/// </summary>
	public static void	LogOpenedAdditionalCrate()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("OpenedAdditionalCrate");
		}
		else
		{
			print( "Flurry OpenedAdditionalCrate" );
		}
	}


	/// <summary>
	/// "DisplayedOverRunMission" and "PlayedOverRunMission" below are separate events, so a display
	/// and a play are counted apart.
	/// </summary>
	public static void LogDisplayedOverRunMission()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DisplayedOverRunMission");
		}
		else
		{
			print( "Flurry DisplayedOverRunMission" );
		}
	}


	public static void LogPlayedOverRunMission()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("PlayedOverRunMission");
		}
		else
		{
			print( "Flurry PlayedOverRunMission" );
		}
	}


	/// <summary>
	/// Sends "NotificationsShown" with no parameters; which source enabled notifications is
	/// reported by LogNotificationsEnabled.
	/// </summary>
	public static void LogNotificationsShown()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("NotificationsShown");
		}
		else
		{
			print( "Flurry NotificationsShown" );
		}
	}


	/// <summary>
	/// Sends "NotificationsEnabled" with one "Source" parameter; calling ToString on a null source
	/// throws before the IsEnabled branch.
	/// </summary>
	public static void LogNotificationsEnabled( string source )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Source", source.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("NotificationsEnabled", eventParams);
		}
		else
		{
			print( "Flurry NotificationsEnabled:" + source );
		}
	}


	/// <summary>
	/// Sends "DailyChallengeReset" with the XP level and the payer flag encoded as "1" or "0".
	/// </summary>
	public static void	LogDailyChallengeReset( int xpLevel, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "Payer", 	payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("DailyChallengeReset", eventParams);
		}
		else
		{
			print( "Flurry DailyChallengeReset:" + xpLevel + ", " + payer );
		}
	}


	/// <summary>
	/// Sends "DailyChallengeCompleted" with four integer or flag parameters, so no argument here
	/// can be null.
	/// </summary>
	public static void	LogDailyChallengeCompleted( int challengeNumber, int totalDailyChallengesCompleted, int xpLevel, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ChallengeNumber", 				challengeNumber.ToString() );
		eventParams.Add( "TotalDailyChallengesCompleted", 	totalDailyChallengesCompleted.ToString() );
		eventParams.Add( "XPLevel", 						xpLevel.ToString() );
		eventParams.Add( "Payer", 							payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("DailyChallengeCompleted", eventParams);
		}
		else
		{
			print( "Flurry DailyChallengeCompleted:" + 
				challengeNumber + ", " +
				totalDailyChallengesCompleted + ", " +
				xpLevel + ", " +
				payer
			);
		}
	}


	/// <summary>
	/// Sends "GeneralChallengeCompleted". challengeName has ToString called on it, so a null name
	/// throws; the tier and counts are plain integer text.
	/// </summary>
	public static void	LogGeneralChallengeCompleted( string challengeName, int challengeTier, int totalGeneralChallengesCompleted, int xpLevel, bool payer )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ChallengeName", 					challengeName.ToString() );
		eventParams.Add( "ChallengeTier", 					challengeTier.ToString() );
		eventParams.Add( "TotalGeneralChallengesCompleted", totalGeneralChallengesCompleted.ToString() );
		eventParams.Add( "XPLevel", 						xpLevel.ToString() );
		eventParams.Add( "Payer", 							payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("GeneralChallengeCompleted", eventParams);
		}
		else
		{
			print( "Flurry GeneralChallengeCompleted:" + 
				challengeName + ", " +
				challengeTier + ", " +
				totalGeneralChallengesCompleted + ", " +
				xpLevel + ", " +
				payer
			);
		}
	}

	/// <summary>
	/// "DailyCrateAvailable" and "DailyCrateOpened" are separate name-only events for the same
	/// daily crate.
	/// </summary>
	public static void	LogDailyCrateAvailable()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DailyCrateAvailable");
		}
		else
		{
			print( "Flurry DailyCrateAvailable" );
		}
	}


	public static void	LogDailyCrateOpened()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DailyCrateOpened");
		}
		else
		{
			print( "Flurry DailyCrateOpened" );
		}
	}


	/// <summary>
	/// The version string is stored in the dictionary as passed, without ToString, so a null
	/// version does not throw while the dictionary is built.
	/// </summary>
	public static void LogFirstVersionTag( string version )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Version", version );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("FirstVersionTag", eventParams);
		}
		else
		{
			print( "Flurry FirstVersionTag:" + version );
		}
	}


	/// <summary>
	/// The pack identifier goes under the key "ID", which the purchase, error and offer events
	/// below also use for their item identifier.
	/// </summary>
	public static void	LogInitiatedCoinz( string coinzPack )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", coinzPack );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("InitiatedCoinz", eventParams);
		}
		else
		{
			print( "Flurry InitiatedCoinz:" + coinzPack );
		}
	}


	/// <summary>
	/// Same shape as LogInitiatedCoinz, but sent under the event name "InitiatedGold".
	/// </summary>
	public static void	LogInitiatedGold( string goldPack )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", goldPack );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("InitiatedGold", eventParams);
		}
		else
		{
			print( "Flurry InitiatedGold:" + goldPack );
		}
	}


	/// <summary>
	/// Sends "PurchasedIAP" with six parameters, and packPurchased is stored without ToString. The
	/// console line prints only packPurchased, xpLevel, daysSinceInstall and totalMissionsPlayed,
	/// not the weapon or purchase totals.
	/// </summary>
	public static void	LogPurchasedIAP( string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", packPurchased );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PurchasedIAP", eventParams);
		}
		else
		{
			print( "Flurry PurchasedIAP:" + 
				packPurchased + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}


	/// <summary>
	/// Has the same parameters and console subset as LogPurchasedIAP, but is sent under the event
	/// name "PurchasedCoinz".
	/// </summary>
	public static void	LogPurchasedCoinz( string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", packPurchased );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PurchasedCoinz", eventParams);
		}
		else
		{
			print( "Flurry PurchasedCoinz:" + 
				packPurchased + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}


	/// <summary>
	/// Has the same six parameters as the other purchase events, but its console line prints all
	/// six values.
	/// </summary>
	public static void	LogPurchasedGold( string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", 					packPurchased );
		eventParams.Add( "XPLevel", 			xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", 	daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", 		totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PurchasedGold", eventParams);
		}
		else
		{
			print( "Flurry PurchasedGold:" + 
				packPurchased + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalWeaponsUnlocked + ", " +
				totalMissionsPlayed  + ", " +
				totalPurchases
			);
		}
	}


	/// <summary>
	/// Sends "ErrorIAP" pairing the pack ID with the error text; both strings go into the
	/// dictionary as passed.
	/// </summary>
	public static void LogErrorIAP( string packPurchased, string error )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", packPurchased );
		eventParams.Add( "Error", error );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("ErrorIAP", eventParams);
		}
		else
		{
			print( "Flurry ErrorIAP:" + packPurchased + ", " + error );
		}
	}


	/// <summary>
	/// The ad methods from here on are name-only events. The interstitial and rewarded views are
	/// reported separately from the mission, crate and daily crate ad pairs.
	/// </summary>
	public static void LogViewedInterstitialAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("ViewedInterstitialAd");
		}
		else
		{
			print( "Flurry ViewedInterstitialAd" );
		}
	}


	public static void LogViewedRewardedAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("ViewedRewardedAd");
		}
		else
		{
			print( "Flurry ViewedRewardedAd" );
		}
	}


	/// <summary>
	/// Each ad placement has a "Displayed" and a "Viewed" event, sent by separate methods, so
	/// showing an ad and viewing it are counted apart.
	/// </summary>
	public static void	LogDisplayedMissionAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DisplayedMissionAd");
		}
		else
		{
			print( "Flurry DisplayedMissionAd" );
		}
	}


	public static void LogViewedMissionAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("ViewedMissionAd");
		}
		else
		{
			print( "Flurry ViewedMissionAd" );
		}
	}


	/// <summary>
	/// Sends "DisplayedCrateAd"; the matching view goes through LogViewedCrateAd.
	/// </summary>
	public static void	LogDisplayedCrateAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DisplayedCrateAd");
		}
		else
		{
			print( "Flurry DisplayedCrateAd" );
		}
	}


	public static void	LogViewedCrateAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("ViewedCrateAd");
		}
		else
		{
			print( "Flurry ViewedCrateAd" );
		}
	}


	/// <summary>
	/// Sends "DisplayedDailyCrateAd"; the matching view goes through LogViewedDailyCrateAd.
	/// </summary>
	public static void	LogDisplayedDailyCrateAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("DisplayedDailyCrateAd");
		}
		else
		{
			print( "Flurry DisplayedDailyCrateAd" );
		}
	}


	public static void	LogViewedDailyCrateAd()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("ViewedDailyCrateAd");
		}
		else
		{
			print( "Flurry ViewedDailyCrateAd" );
		}
	}


	/// <summary>
	/// Sends "ViewedShop" with one "Source" parameter; a null source throws on ToString before
	/// either branch.
	/// </summary>
	public static void	LogViewedShop( string source )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "Source", source.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("ViewedShop", eventParams);
		}
		else
		{
			print( "Flurry ViewedShop: " + source );
		}
	}


	/// <summary>
	/// Uses the same six parameter keys as the purchase events, under the event name
	/// "DisplayedStarterPack". The console line prints four of the six values.
	/// </summary>
	public static void LogDisplayedStarterPack( string id, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", id );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("DisplayedStarterPack", eventParams);
		}
		else
		{
			print( "Flurry DisplayedStarterPack:" + 
				id + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}

	/// <summary>
	/// Mirrors LogDisplayedStarterPack key for key, but sends "PurchasedStarterPack".
	/// </summary>
	public static void LogPurchasedStarterPack( string id, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", id );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PurchasedStarterPack", eventParams);
		}
		else
		{
			print( "Flurry PurchasedStarterPack:" + 
				id + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}

	//LTO
	public static void LogDisplayedLimitedTimeOffer( string id, int tierId, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		// tierId is sent under the key "LTOAreaIdentification"; the other six parameters match the
		// starter pack events.
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", id );
		eventParams.Add( "LTOAreaIdentification", tierId.ToString() );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("DisplayedLimitedTimeOffer", eventParams);
		}
		else
		{
			print( "Flurry DisplayedLimitedTimeOffer:" + 
				id + ", " +
				tierId + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}

	/// <summary>
	/// Mirrors LogDisplayedLimitedTimeOffer, including the "LTOAreaIdentification" key, but sends
	/// "PurchasedLimitedTimeOffer".
	/// </summary>
	public static void LogPurchasedLimitedTimeOffer( string id, int tierId, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases )
	{
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "ID", id );
		eventParams.Add( "LTOAreaIdentification", tierId.ToString() );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "DaysSinceInstall", daysSinceInstall.ToString() );
		eventParams.Add( "TotalWeaponsUnlocked", totalWeaponsUnlocked.ToString() );
		eventParams.Add( "TotalMissionsPlayed", totalMissionsPlayed.ToString() );
		eventParams.Add( "TotalPurchases", totalPurchases.ToString() );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("PurchasedLimitedTimeOffer", eventParams);
		}
		else
		{
			print( "Flurry PurchasedLimitedTimeOffer:" + 
				id + ", " +
				tierId + ", " +
				xpLevel + ", " +
				daysSinceInstall + ", " +
				totalMissionsPlayed
			);
		}
	}
	//end LTO

	public static void LogFTUEPlay(int missionNumber, int xpLevel, bool success, string primaryWeaponUsed, string secondaryWeaponUsed, float zombiesKilled, float headshots, float killedWithScope, int FTUENumber, bool payer) 
	{
		// Builds the same parameters as LogPlayedMission, except that "FTUENumber" replaces
		// "TimesPlayed", and sends them as "FTUEPlay". The same null weapon strings throw, and the
		// same F2 formatting applies.
		var eventParams = new Dictionary<string, string>();
		eventParams.Add( "MissionNumber", missionNumber.ToString() );
		eventParams.Add( "XPLevel", xpLevel.ToString() );
		eventParams.Add( "Success", success ? "1":"0" );
		eventParams.Add( "PrimaryWeaponUsed", primaryWeaponUsed.ToString() );
		eventParams.Add( "SecondaryWeaponUsed", secondaryWeaponUsed.ToString() );
		eventParams.Add( "ZombiesKilled", zombiesKilled.ToString("F2") );
		eventParams.Add( "Headshots", headshots.ToString("F2") );
		eventParams.Add( "KilledWithScope", killedWithScope.ToString("F2") );
		eventParams.Add( "FTUENumber", FTUENumber.ToString() );
		eventParams.Add( "Payer", payer ? "1":"0" );

		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEventWithParameters("FTUEPlay", eventParams);
		}
		else
		{
			// As in LogPlayedMission, zombiesKilled prints with default float text, while
			// headshots and killedWithScope print with two decimals.
			print( "Flurry FTUEPlay:" + 
				missionNumber + ", " +
				xpLevel + ", " +
				success + ", " + 
				primaryWeaponUsed + ", " +
				secondaryWeaponUsed + ", " +
				zombiesKilled + ", " +
				headshots.ToString("F2") + ", " +
				killedWithScope.ToString("F2") + ", " +
				FTUENumber + ", " +
				payer
			);
		}
	}

	// OBB
	public static void	LogOBBMessageShown()
	{
		// "OBBMessageShown" and "OBBContinueButton" are name-only events sent by separate calls.
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("OBBMessageShown");
		}
		else
		{
			print( "Flurry OBBMessageShown" );
		}
	}

	public static void	LogOBBContinueButton()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("OBBContinueButton");
		}
		else
		{
			print( "Flurry OBBContinueButton" );
		}
	}

	/// <summary>
	/// Sends "InitialPlayButton" with no parameters, following the same IsEnabled switch as every
	/// other Log method.
	/// </summary>
	public static void	LogInitialPlayButton()
	{
		if( IsEnabled )
		{
			TORVONO.SingletonCrossSceneAutoCreate<TORVONO.FlurryAnalytics>.Instance.LogEvent("InitialPlayButton");
		}
		else
		{
			print( "Flurry InitialPlayButton" );
		}
	}
}
