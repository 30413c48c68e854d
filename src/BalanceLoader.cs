/*
 * Loads three sets of game balance data (weapons, progression and enemies) from CSV text and
 * writes the values into the shared WeaponLibrary, ProgressionBalance and EnemyLibrary instances.
 * On start, each data type is first read from a copy on local disk, then a download is started as
 * a coroutine. Both paths go through LoadAndApplyData, which parses the sheet and applies it only
 * when the version in its first cell is newer than the version the holder already has. A download
 * that was applied is saved back to disk, so the next start begins from the newest data seen. The
 * balanceDataSource field is shared state: each path sets it just before applying, and it is
 * appended to the stored version string.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FlexFramework.Excel;
using System.Text;

/// <summary>
/// Sits on a scene object so Unity calls Start, which begins every load; the static holder
/// instances must exist by then, because every apply method reads them.
/// </summary>
public class BalanceLoader : MonoBehaviour
{
    /// <summary>
    /// Rich-text sprite tag put before soft currency amounts in tier labels; the trailing space
    /// keeps the icon apart from the number.
    /// </summary>
    public static string SoftCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Soft\"> ";
    /// <summary>
    /// Same as the soft currency prefix, but for premium currency amounts.
    /// </summary>
    public static string PremiumCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Premium\"> ";
    /// <summary>
    /// Indexed by the BalanceDataType ordinal to build both file names, so its order must match the
    /// enum. As a public field Unity serializes it, so a value set on the scene object replaces
    /// these defaults.
    /// </summary>
    public string[] DataTypeString = new string[] { "Weapons", "Progression", "Enemies" };
    /// <summary>
    /// Suffix appended to BalanceDataVersion after a successful apply. LoadFromLocal sets it to "
    /// [L]" and LoadFromWeb to " [W]" just before they apply, so the stored version shows which
    /// path supplied the current data.
    /// </summary>
    string balanceDataSource = " [I]";
	// Use this for initialization
	void Start ()
    {
        // Runs the local-then-web load for every enum value. The local load runs synchronously
        // here, while each web load finishes on a later frame.
        foreach (BalanceDataType dataType in Enum.GetValues(typeof(BalanceDataType))) LoadData(dataType);
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Ordinal values index DataTypeString and pick the branch in LoadFromWeb and LoadAndApplyData,
    /// so adding a member needs a matching entry in each.
    /// </summary>
    enum BalanceDataType { Weapons, Progression, Enemies }

    /// <summary>
    /// The order matters: the local copy is applied first, so the download that follows is only
    /// applied and saved when its version is newer than what was on disk.
    /// </summary>
    void LoadData(BalanceDataType dataType)
    {
        LoadFromLocal(dataType);
        StartCoroutine(LoadFromWeb(dataType));        
    }

    // Check local disk for data from last succesful download
    void LoadFromLocal(BalanceDataType dataType)
    {        
        // For Weapons, with the default names, this gives persistentDataPath +
        // "/Balance_Weapons.csv", the same path SaveToLocal writes.
        string filePath = Application.persistentDataPath + "/Balance_" + DataTypeString[(int)dataType] + ".csv";        
        string text = string.Empty;
        // When no file has been saved yet, nothing is applied and the holder keeps its existing
        // values until the download arrives.
        if (File.Exists(filePath))
        {
            text = File.ReadAllText(filePath);
            // Set before applying so a version accepted from disk is tagged as local.
            balanceDataSource = " [L]";
            LoadAndApplyData(dataType, text);
        }
    }

    /// <summary>
    /// Coroutine that downloads one sheet. It applies the sheet and saves it only when the download
    /// succeeded and its version was newer.
    /// </summary>
    IEnumerator LoadFromWeb(BalanceDataType dataType)
    {
        string filePath = string.Empty;
        // Each data type has its own share address. The file name part is still taken from
        // DataTypeString.
        switch (dataType)
        {
            case BalanceDataType.Weapons:
                filePath = "https://files.example/s/weapons-share/" + DataTypeString[(int)dataType] + ".csv"; 
                break;
            case BalanceDataType.Progression:
                filePath = "https://files.example/s/progression-share/" + DataTypeString[(int)dataType] + ".csv";                 
                break;
            case BalanceDataType.Enemies:
                filePath = "https://files.example/s/enemies-share/" + DataTypeString[(int)dataType] + ".csv";                
                break;
        }

        WWW www = new WWW(filePath);
        // Suspends the coroutine until the request finishes, so the lines below run on a later
        // frame.
        yield return www;

        // On a download error the data is only logged; the locally loaded values stay in place and
        // nothing is saved.
        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error downloading file[" + dataType + "]: " + www.error);
        }
        else
        {
            // Tags a version accepted from the download as coming from the web.
            balanceDataSource = " [W]";

            bool updatedData = LoadAndApplyData(dataType, www.text);
            // Don't have to check if the downloaded data is latest, it just returns if version is already up-to-date
            if (updatedData)
            {
                SaveToLocal(dataType, www.text);
            }
        }        
        // Releases the request once its text has been used, on both the error and the success
        // path.
        www.Dispose();
    }

    // Save downloaded csv for next boot
    void SaveToLocal(BalanceDataType dataType, string text)
    {
        // Same path as LoadFromLocal, so the saved file is read back on the next start. Any
        // earlier file is overwritten.
        string filePath = Application.persistentDataPath + "/Balance_" + DataTypeString[(int)dataType] + ".csv";           
        File.WriteAllText(filePath, text);        
    }

    /// <summary>
    /// Sends the text to the parser for its type and returns that parser's result: true when the
    /// data was applied, false when the stored version is as new or newer. A value outside the enum
    /// returns false.
    /// </summary>
    bool LoadAndApplyData(BalanceDataType dataType, string text)
    {               
        switch(dataType)
        {
            case BalanceDataType.Weapons:                
                 return LoadAndApplyWeaponsData(text);
            case BalanceDataType.Progression:                
                return LoadAndApplyEconomyData(text);
            case BalanceDataType.Enemies:
                return LoadAndApplyEnemiesData(text);
        }
        return false;
    }

    /// <summary>
    /// Updates the existing entries of WeaponLibrary.Weapons in place, one per CSV row, matched by
    /// position: row i goes to weapon i. Returns false without changing anything when the sheet is
    /// not newer.
    /// </summary>
    bool LoadAndApplyWeaponsData(string text)
    {
        WeaponLibrary balanceHolder = WeaponLibrary.Instance;
                
        Document doc = Document.Load(text);
        
        // Only the first space-separated token of this cell is compared. Keeping the whole cell
        // plus the source suffix as the stored version still compares equal on the next load. For
        // example, "200618 notes" stored as "200618 notes [L]" compares as "200618" against
        // "200618".
        string version = doc.Rows[0].Cells[0].Text; 
        string sheetVersion = version.Split(' ')[0];        
        string dataVersion = balanceHolder.BalanceDataVersion.Split(' ')[0];
                
        // Upgrade data only if version is newer
        // Data versions in format YYMMDD (eg 200618 - June 18, 2020)
        if (string.Compare(dataVersion, sheetVersion) >= 0)
        {
            print("Weapon balance: Current version newer or up-to-date");
            return false;
        }
                
        // The version is recorded before the values are copied, so it already shows the new
        // version while the loop below runs.
        balanceHolder.BalanceDataVersion = version + balanceDataSource;
        // The library maps the sheet's rows onto WeaponBalanceCSVRow objects. The list length sets
        // how many weapons are updated, so Weapons needs at least that many entries.
        List<WeaponBalanceCSVRow> rows = doc.Convert<WeaponBalanceCSVRow>().ToList();
                                
        for (int i = 0; i < rows.Count; i++)
        {
           // The two-element fields, and each [0]/[1] pair of upgrade arrays, are copied index by
           // index into the weapon's existing arrays, which must already hold at least two
           // elements.
           balanceHolder.Weapons[i].BaseDamage0 = rows[i].Damage[0];
           balanceHolder.Weapons[i].BaseDamage1 = rows[i].Damage[1];           
           balanceHolder.Weapons[i].BaseHeadshotDamage0 = rows[i].HeadDamage[0];
           balanceHolder.Weapons[i].BaseHeadshotDamage1 = rows[i].HeadDamage[1];
           balanceHolder.Weapons[i].BaseAccuracy0 = rows[i].Accuracy;
           balanceHolder.Weapons[i].BaseReloadSpeed = rows[i].ReloadSpeed;
           balanceHolder.Weapons[i].BaseTotalAmmo = rows[i].TotalAmmo;

           balanceHolder.Weapons[i].DamageUpgrade[0] = rows[i].DamageUpgrade[0];
           balanceHolder.Weapons[i].DamageUpgrade[1] = rows[i].DamageUpgrade[1];

           balanceHolder.Weapons[i].AccuracyUpgrade[0] = rows[i].AccuracyUpgrade[0];
           balanceHolder.Weapons[i].AccuracyUpgrade[1] = rows[i].AccuracyUpgrade[1];

           balanceHolder.Weapons[i].ReloadSpeedUpgrade[0] = rows[i].ReloadSpeedUpgrade[0];
           balanceHolder.Weapons[i].ReloadSpeedUpgrade[1] = rows[i].ReloadSpeedUpgrade[1];

           balanceHolder.Weapons[i].TotalAmmoUpgrade[0] = rows[i].TotalAmmoUpgrade[0];
           balanceHolder.Weapons[i].TotalAmmoUpgrade[1] = rows[i].TotalAmmoUpgrade[1];

           balanceHolder.Weapons[i].BaseCritMultiplier = rows[i].CritMultiplier;
           balanceHolder.Weapons[i].BaseCritChance = rows[i].CritChance;

           balanceHolder.Weapons[i].BaseAssistedReloadSpeed = rows[i].AssistedReload;
           balanceHolder.Weapons[i].BaseMagazineSize = rows[i].MagazineSize;

           balanceHolder.Weapons[i].CritMultiplierUpgrade[0] = rows[i].CritMultiplierUpgrade[0];
           balanceHolder.Weapons[i].CritMultiplierUpgrade[1] = rows[i].CritMultiplierUpgrade[1];

           balanceHolder.Weapons[i].CritChanceUpgrade[0] = rows[i].CritChanceUpgrade[0];
           balanceHolder.Weapons[i].CritChanceUpgrade[1] = rows[i].CritChanceUpgrade[1];

           balanceHolder.Weapons[i].AssistedReloadSpeedUpgrade[0] = rows[i].AssistedReloadUpgrade[0];
           balanceHolder.Weapons[i].AssistedReloadSpeedUpgrade[1] = rows[i].AssistedReloadUpgrade[1];

           balanceHolder.Weapons[i].MagazineSizeUpgrade[0] = rows[i].MagazineSizeUpgrade[0];
           balanceHolder.Weapons[i].MagazineSizeUpgrade[1] = rows[i].MagazineSizeUpgrade[1];

           balanceHolder.Weapons[i].Recoil = rows[i].Recoil;
           balanceHolder.Weapons[i].RecoilCompensation = rows[i].RecoilCompensation;
        }

        return true;
    }
        
    /// <summary>
    /// Fills ProgressionBalance from fixed positions in the sheet. Each table row keeps a label in
    /// column 0 and its values from column 1 on, which is why cells are read at i + 1. New arrays
    /// replace the old ones rather than being filled in place.
    /// </summary>
    bool LoadAndApplyEconomyData(string text)
    {
        ProgressionBalance balanceHolder = ProgressionBalance.Instance;
                
        Document doc = Document.Load(text);
        string version = doc.Rows[0].Cells[0].Text;
        string sheetVersion = version.Split(' ')[0];
        string dataVersion = balanceHolder.BalanceDataVersion.Split(' ')[0];

        // Upgrade data only if version is newer
        // Data versions in format YYMMDD (eg 200618 - June 18, 2020)
        if (string.Compare(dataVersion, sheetVersion) >= 0)
        {
            print("Progression balance: Current version newer or up-to-date");
            return false;
        }
                
        balanceHolder.BalanceDataVersion = version + balanceDataSource;

        // Row 2 holds one XP value per level for 40 levels, read from columns 1 to 40.
        int levelCount = 40;
        balanceHolder.LevelXP = new float[levelCount];
        Row row = doc.Rows[2];
        for(int i = 0; i < levelCount; i++)
        {
            balanceHolder.LevelXP[i] = row.Cells[i + 1].Convert<float>();
        }

        // Earned Items Template
        levelCount = 40;

        // Rows 4 to 8 hold the per-level XP gains for missions, loot crates, free crates,
        // locations under attack and old locations.
        balanceHolder.MissionXPGain = new float[levelCount];
        row = doc.Rows[4];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.MissionXPGain[i] = row.Cells[i + 1].Convert<float>();
        }

        balanceHolder.LootCrateXPGain = new float[levelCount];
        row = doc.Rows[5];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.LootCrateXPGain[i] = row.Cells[i + 1].Convert<float>();
        }

        balanceHolder.FreeCrateXPGain = new float[levelCount];
        row = doc.Rows[6];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.FreeCrateXPGain[i] = row.Cells[i + 1].Convert<float>();
        }

        balanceHolder.LocationUnderAttackXPGain = new float[levelCount];
        row = doc.Rows[7];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.LocationUnderAttackXPGain[i] = row.Cells[i + 1].Convert<float>();
        }

        balanceHolder.OldLocationXPGain = new float[levelCount];
        row = doc.Rows[8];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.OldLocationXPGain[i] = row.Cells[i + 1].Convert<float>();
        }

        // New Earned Items Template                

        balanceHolder.LootCrateHCGain = new int[levelCount];
        row = doc.Rows[10];
        for (int i = 0; i < levelCount; i++)
        {
            // Currency gains are stored as whole numbers rounded up: a cell of 2.1 becomes 3, and
            // 2.0 stays 2. Rows 10 and 11 hold the HC gains.
            balanceHolder.LootCrateHCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        balanceHolder.FreeCrateHCGain = new int[levelCount];
        row = doc.Rows[11];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.FreeCrateHCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        // Rows 13 to 16 hold the SC gains, rounded up the same way.
        balanceHolder.MissionSCGain = new int[levelCount];
        row = doc.Rows[13];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.MissionSCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        balanceHolder.LootCrateSCGain = new int[levelCount];
        row = doc.Rows[14];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.LootCrateSCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        balanceHolder.FreeCrateSCGain = new int[levelCount];
        row = doc.Rows[15];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.FreeCrateSCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        balanceHolder.LocationUnderAttackSCGain = new int[levelCount];
        row = doc.Rows[16];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.LocationUnderAttackSCGain[i] = Mathf.CeilToInt(row.Cells[i + 1].Convert<float>());
        }

        // Weapon Upgrade Costs and XP Gain
        balanceHolder.WeaponUpgradeCost = new ProgressionWeaponStat[20];
        // Twenty weapon rows, sheet rows 19 to 38, each with six values in columns 2 to 7 (j + 2),
        // so two leading columns are skipped. Costs are rounded down: 149.9 becomes 149.
        for (int i = 0; i < 20; i++)
        {
            balanceHolder.WeaponUpgradeCost[i] = new ProgressionWeaponStat();
            balanceHolder.WeaponUpgradeCost[i].IntStat = new int[6];
            row = doc.Rows[19 + i];
            for (int j = 0; j < 6; j++)
            {
                balanceHolder.WeaponUpgradeCost[i].IntStat[j] = Mathf.FloorToInt(row.Cells[j + 1 + 1].Convert<float>());
            }
        }

        // Reads the same rows and columns as the cost table above, but keeps the values as floats
        // without rounding.
        balanceHolder.WeaponUpgradeXPGain = new ProgressionWeaponStat[20];
        for (int i = 0; i < 20; i++)
        {
            balanceHolder.WeaponUpgradeXPGain[i] = new ProgressionWeaponStat();
            balanceHolder.WeaponUpgradeXPGain[i].FloatStat = new float[6];
            row = doc.Rows[19 + i];
            for (int j = 0; j < 6; j++)
            {
                balanceHolder.WeaponUpgradeXPGain[i].FloatStat[j] = row.Cells[j + 1 + 1].Convert<float>();
            }
        }
                
        levelCount = 40;        

        // Slot 0 is fixed at 0, and the positive cells of row 40 fill slots 1, 2 and on in column
        // order. For example, cells 0, 500, 0, 1200 give 0, 500, 1200. Row 40 can hold at most 19
        // positive values, because the array has 20 slots.
        balanceHolder.WeaponPurchaseCost = new int[20];
        row = doc.Rows[40];
        int slot = 1;
        balanceHolder.WeaponPurchaseCost[0] = 0;
        for (int i = 0; i < levelCount; i++)
        {
            // Check if weapon purchase cost is not 0, 0 div is skin purchase cost
            if (row.Cells[i + 1].Convert<float>() > 0)
            {
                balanceHolder.WeaponPurchaseCost[slot++] = Mathf.FloorToInt(row.Cells[i + 1].Convert<float>());
            }
        }


        //StartingXP
        levelCount = 40;
        // Rows 42, 43 and 44 hold starting XP, HC and SC per level. HC and SC are rounded up like
        // the other currency values.
        balanceHolder.StartingXP = new float[levelCount];
        row = doc.Rows[42];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.StartingXP[i] = row.Cells[i + 1].Convert<float>();
        }

        //StartingHC
        balanceHolder.StartingHC = new int[levelCount];
        Row hc = doc.Rows[43];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.StartingHC[i] = Mathf.CeilToInt(hc.Cells[i + 1].Convert<float>());
        }                
        
        //StartingSC
        balanceHolder.StartingSC = new int[levelCount];
        Row sc = doc.Rows[44];
        for (int i = 0; i < levelCount; i++)
        {
            balanceHolder.StartingSC[i] = Mathf.CeilToInt(sc.Cells[i + 1].Convert<float>());
        }


        // empty line

        // WeaponUnlockLocations
        levelCount = 20;
        // Rows 46 and 47 are read column by column for 20 weapons. The stored location is the
        // sheet value minus one, so a sheet location of 3 is stored as 2.
        balanceHolder.WeaponUnlockLocations = new int[levelCount];
        Row levelsrow = doc.Rows[46];
        Row locationsrow = doc.Rows[47];        
        for (int i = 0; i < levelCount; i++)
        {            
            int level = levelsrow.Cells[1 + i].Convert<int>();
            int location = locationsrow.Cells[1 + i].Convert<int>();
            balanceHolder.WeaponUnlockLocations[i] = location - 1; // Offset location by -1 ( player start location )
        }

        // empty line

        //SCTiers
        levelCount = 8;
        // Eight soft currency tiers in rows 49 to 56. Column 2 holds the starting location and
        // columns 3 to 6 hold the four amounts. Each amount also gets a display string for the
        // label.
        balanceHolder.SCTiers = new IAPTier[levelCount];
        int amountCount = 4; // 4 IAP item available per tiers     
        for (int i = 0; i < levelCount; i++)
        {
            IAPTier tier = new IAPTier();
            tier.StartingLocation = doc.Rows[49 + i].Cells[2].Convert<int>();
            tier.Amount = new int[amountCount];
            Row tierRow = doc.Rows[49 + i];
            for (int j = 0; j < amountCount; j++)
            {
                tier.Amount[j] = tierRow.Cells[3 + j].Convert<int>();                
            }

            tier.Value = new string[amountCount];
            for (int j = 0; j < amountCount; j++)
            {
                string amountText = tier.Amount[j].ToString();
                // This will separate the values by thousands eg. 12,500 -> 12<half size> </half size>[thin space]500
                // Regex from https://stackoverflow.com/questions/4260940/regex-for-every-third-character-in-string
                amountText = Regex.Replace(amountText, "(?<=.).{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);

                // Trim excess space designated for 12th digit
                amountText = amountText.Trim();
                // The display string is the soft currency sprite followed by the grouped digits.
                tier.Value[j] = SoftCurrencySprite + amountText;
            }
            balanceHolder.SCTiers[i] = tier;
        }

        //PCTiers
        levelCount = 8;
        // Eight premium currency tiers in rows 58 to 65, laid out like the soft tiers but with
        // three amounts, read from columns 3 to 5.
        balanceHolder.PCTiers = new IAPTier[levelCount];
        amountCount = 3; // 3 IAP item available per tiers
        for (int i = 0; i < levelCount; i++)
        {
            IAPTier tier = new IAPTier();
            tier.StartingLocation = doc.Rows[58 + i].Cells[2].Convert<int>();
            tier.Amount = new int[amountCount];
            Row tierRow = doc.Rows[58 + i];
            for (int j = 0; j < amountCount; j++)
            {
                tier.Amount[j] = tierRow.Cells[3 + j].Convert<int>();                
            }

            tier.Value = new string[amountCount];
            for (int j = 0; j < amountCount; j++)
            {
                string amountText = tier.Amount[j].ToString();
                // This will separate the values by thousands eg. 12,500 -> 12<half size> </half size>[thin space]500
                // Regex from https://stackoverflow.com/questions/4260940/regex-for-every-third-character-in-string
                amountText = Regex.Replace(amountText, "(?<=.).{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);

                // Trim excess space designated for 12th digit
                amountText = amountText.Trim();
                // Uses the premium sprite; otherwise the text is built exactly as for the soft
                // tiers.
                tier.Value[j] = PremiumCurrencySprite + amountText;
            }
            balanceHolder.PCTiers[i] = tier;
        }

        //SOTiers
        levelCount = 8;
        // The eight special offer tiers use fixed amounts written in the code rather than read
        // from the sheet. Each tier takes its starting location from the soft tier with the same
        // index, so SCTiers must be filled first.
        balanceHolder.SOTiers = new SOTier[levelCount];

        SOTier sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[0].StartingLocation;
        sot.SCAmount = 3000;
        sot.PCAmount = 1000;
        string scAmounText = sot.SCAmount.ToString();
        // Unlike the tier labels, this pattern has no lookbehind. With these amounts that makes no
        // difference: 3000 becomes 3<size=30%> </size>000, because the leftover leading 3 is
        // shorter than a group.
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        string pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        // Both currencies are joined into one label, separated by a space: the soft sprite and
        // amount, then the premium sprite and amount.
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[0] = sot;

        // The remaining seven tiers repeat this block. The soft amount rises from 4500 to 16000
        // and the premium amount from 2000 to 8000, in steps of 1000, except for the first soft
        // step of 1500.
        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[1].StartingLocation;
        sot.SCAmount = 4500;
        sot.PCAmount = 2000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[1] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[2].StartingLocation;
        sot.SCAmount = 6000;
        sot.PCAmount = 3000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[2] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[3].StartingLocation;
        sot.SCAmount = 8000;
        sot.PCAmount = 4000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[3] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[4].StartingLocation;
        sot.SCAmount = 10000;
        sot.PCAmount = 5000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[4] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[5].StartingLocation;
        sot.SCAmount = 12000;
        sot.PCAmount = 6000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[5] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[6].StartingLocation;
        sot.SCAmount = 14000;
        sot.PCAmount = 7000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[6] = sot;

        sot = new SOTier();
        sot.StartingLocation = balanceHolder.SCTiers[7].StartingLocation;
        sot.SCAmount = 16000;
        sot.PCAmount = 8000;
        scAmounText = sot.SCAmount.ToString();
        scAmounText = Regex.Replace(scAmounText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        scAmounText = scAmounText.Trim();
        pcAmountText = sot.PCAmount.ToString();
        pcAmountText = Regex.Replace(pcAmountText, ".{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
        pcAmountText = pcAmountText.Trim();
        sot.Value = SoftCurrencySprite + scAmounText + " " + PremiumCurrencySprite + pcAmountText;
        balanceHolder.SOTiers[7] = sot;
        return true;
    }

    /// <summary>
    /// Fills EnemyLibrary from fixed sheet rows: global per-level stats, body part multipliers,
    /// local difficulty and 40 spawn areas. It uses the same version check and return values as the
    /// other parsers.
    /// </summary>
    bool LoadAndApplyEnemiesData(string text)
    {
        EnemyLibrary balanceHolder = EnemyLibrary.Instance;

        Document doc = Document.Load(text);
        string version = doc.Rows[0].Cells[0].Text;
        string sheetVersion = version.Split(' ')[0];
        string dataVersion = balanceHolder.BalanceDataVersion.Split(' ')[0];
        
        // Upgrade data only if version is newer
        // Data versions in format YYMMDD (eg 200618 - June 18, 2020)
        if (string.Compare(dataVersion, sheetVersion) >= 0)
        {            
            print("Enemies balance: Current version newer or up-to-date");
            return false;
        }
                
        balanceHolder.BalanceDataVersion = version + balanceDataSource;

        #region Global Stats
        int statCountGlobal = 20;
        Row life = doc.Rows[1];
        Row damage = doc.Rows[2];
        // Rows 1 and 2 give life and damage for 20 entries. Each value goes into two fields at
        // once: StartLife and LifeIncrease get the same life value, and Damage0 and Damage1 get
        // the same damage value. Stats must already hold at least 20 entries, since they are
        // updated in place.
        for (int i = 0; i < statCountGlobal; i++)
        {
            balanceHolder.Stats[i].LifeIncrease = balanceHolder.Stats[i].StartLife = life.Cells[1 + i].Convert<int>();
            balanceHolder.Stats[i].Damage1 = balanceHolder.Stats[i].Damage0 = damage.Cells[1 + i].Convert<int>();
        }

        // Rows 3 to 7 each hold a pair of multipliers for one body part in columns 1 and 2, stored
        // as the 0 and 1 fields.
        balanceHolder.EnemyLHelmetMulitplier0 = doc.Rows[3].Cells[1].Convert<float>();
        balanceHolder.EnemyLHelmetMulitplier1 = doc.Rows[3].Cells[2].Convert<float>();

        balanceHolder.EnemyHHelmetMulitplier0 = doc.Rows[4].Cells[1].Convert<float>();
        balanceHolder.EnemyHHelmetMulitplier1 = doc.Rows[4].Cells[2].Convert<float>();

        balanceHolder.EnemyArmorMulitplier0 = doc.Rows[5].Cells[1].Convert<float>();
        balanceHolder.EnemyArmorMulitplier1 = doc.Rows[5].Cells[2].Convert<float>();

        balanceHolder.EnemyLegMulitplier0 = doc.Rows[6].Cells[1].Convert<float>();
        balanceHolder.EnemyLegMulitplier1 = doc.Rows[6].Cells[2].Convert<float>();

        balanceHolder.EnemyArmMulitplier0 = doc.Rows[7].Cells[1].Convert<float>();
        balanceHolder.EnemyArmMulitplier1 = doc.Rows[7].Cells[2].Convert<float>();
        #endregion

        #region Local Difficulty
        int localCount = 20;
        // Row 8 holds 20 local difficulty values, read from columns 1 to 20.
        balanceHolder.LocalDifficulty = new float[localCount];
        Row diff = doc.Rows[8];
        for (int i = 0; i < localCount; i++)
        {
            balanceHolder.LocalDifficulty[i] = diff.Cells[1 + i].Convert<float>();
        }
        #endregion

        #region Spawns
        int spawnCount = 40;
        // Forty spawn areas, each taking a block of five rows that starts at row 9 + 5a. The
        // block's first row is not read; its next four rows hold the patrol groups, patrol max,
        // group percentages and level range. For example, area 0 reads rows 10 to 13, and area 39
        // reads rows 205 to 208.
        balanceHolder.Spawns = new EnemyAreaSpawn[spawnCount];

        // These lists are reused for every area and cleared inside the loop. ToArray copies their
        // contents into each new EnemyAreaSpawn, so clearing them later does not change areas
        // already built.
        List<int> groups = new List<int>();
        List<float> percentages = new List<float>();
        List<float> levelrange = new List<float>();
        for (int a = 0; a < spawnCount; a++)
        {
            int offset = 9 + a * 5;
            // Patrol group
            Row pg = doc.Rows[offset + 1];
            // A new array for each area, because the constructor receives the array itself rather
            // than a copy.
            float[] patrolgroup = new float[10];
            for (int i = 0; i < 10; i++)
            {
                patrolgroup[i] = pg.Cells[1 + i].Convert<float>();
            }

            // Patrol max
            Row pmax = doc.Rows[offset + 2];
            float maxpatrol = pmax.Cells[1].Convert<float>();

            // Groups
            Row grp = doc.Rows[offset + 3];

            groups.Clear();
            percentages.Clear();
            // Only groups with a positive percentage are kept, and a group's id is its column
            // position. For example, cells 0, 0.5, 0, 0.5 give groups 1 and 3 with percentages 0.5
            // and 0.5, so both arrays stay the same length.
            for (int i = 0; i < 20; i++)
            {
                float per = grp.Cells[1 + i].Convert<float>();
                if (per > 0)
                {
                    groups.Add(i);
                    percentages.Add(per);
                }
            }

            // LevelRange
            Row lvlRange = doc.Rows[offset + 4];
            levelrange.Clear();
            // The ten level range cells are all kept, including zeros.
            for (int i = 0; i < 10; i++)
            {
                float lrange = lvlRange.Cells[1 + i].Convert<float>();
                levelrange.Add(lrange);
            }

            // The order of arguments must match the constructor: patrol max, patrol groups, group
            // ids, their percentages, then the level range.
            balanceHolder.Spawns[a] = new EnemyAreaSpawn(maxpatrol, patrolgroup, groups.ToArray(), percentages.ToArray(), levelrange.ToArray());
        }
        #endregion

        return true;
    }
}
