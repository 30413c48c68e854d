using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The balance sheets a BalanceLoader applies from the data folder at its start (the download fails here,
// which keeps them), and the weapon values the armory shows. Built-in data: src/Resources, version 200601.
public class BalanceTests : EngineTest
{
    const string Soft = "<sprite=\"Icons\" name=\"Currency_Soft\"> ", Premium = "<sprite=\"Icons\" name=\"Currency_Premium\"> ";

    public BalanceTests()
    {
        Resources.Load<WeaponLibrary>("WeaponLibrary");
        Resources.Load<ProgressionBalance>("ProgressionBalance");
    }

    void StartLoader(string sheet, string csv)
    {
        File.WriteAllText(Path.Combine(DataPath, "Balance_" + sheet + ".csv"), csv);
        new GameObject("BalanceLoader").AddComponent<BalanceLoader>();
        Engine.Run(0.1f);
    }

    // As WeaponUpgrade prints a stat: its value, then what the next step adds.
    static string Shown(int statId, int level, bool leveled = false)
    {
        WeaponLibrary library = WeaponLibrary.Instance;
        return library.CalculateVisStat(0, statId, level, leveled).ToString("0.#", CultureInfo.InvariantCulture) + " + " +
            library.NextUpgradeValue(0, statId, level, leveled).ToString("0.#", CultureInfo.InvariantCulture);
    }

    [Theory]
    [InlineData("300101", "300101 [L]", "50 + 4")]
    [InlineData("200601", "200601 [I]", "35 + 2.8")]
    [InlineData("190101", "200601 [I]", "35 + 2.8")]
    public void AWeaponsSheetIsAppliedOnlyWhenNewerThanTheDataInUse(string version, string versionInUse, string damageShown)
    {
        // Row 0 the version, then weapon 0 in WeaponBalanceCSVRow's column order.
        StartLoader("Weapons", version + "\n40|60,88|132,0.2,2,120,4|10,-0.02|-0.05,-0.1|-0.2,10|20,2,0.1,100,15,0.25|0.25,0.05|0.05,-98.5|-0.25,3|3,0.1,5");
        Assert.Equal(versionInUse, WeaponLibrary.Instance.BalanceDataVersion);
        Assert.Equal(damageShown, Shown(0, 0));
        Assert.Equal(version == "300101", !Engine.Log.Contains("Weapon balance: Current version newer or up-to-date"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheProgressionSheetFillsTheShopTiersWithThousandsSpacing()
    {
        // 66 rows of 41 cells (an empty cell reads as 0); row 2 the level XP, rows 49-56 and 58-65 the tiers.
        string[] rows = Enumerable.Repeat(new string(',', 40), 66).ToArray();
        rows[0] = "300101" + rows[0];
        rows[2] = "XP," + string.Join(",", Enumerable.Range(1, 40).Select(level => level * 100));
        for (int tier = 0; tier < 8; tier++)
        {
            rows[49 + tier] = ",," + tier * 5 + ",12500,1000,2000,3000";
            rows[58 + tier] = ",," + tier * 5 + ",100,1500,9000";
        }
        StartLoader("Progression", string.Join("\n", rows));

        ProgressionBalance balance = ProgressionBalance.Instance;
        Assert.Equal("300101 [L]", balance.BalanceDataVersion);
        Assert.Equal((100f, 4000f), (balance.LevelXP[0], balance.LevelXP[39]));
        Assert.Same(balance.SCTiers[1], balance.GetCurSCTier(7));
        Assert.Equal(Soft + "12<size=30%> </size>500", balance.GetCurSCTier(7).Value[0]);
        Assert.Equal(Premium + "1<size=30%> </size>500", balance.GetCurHCTier(7).Value[1]);
        Assert.Equal(Soft + "4<size=30%> </size>500 " + Premium + "2<size=30%> </size>000", balance.GetCurSOTier(7).Value);
        Assert.Empty(Engine.Exceptions);
    }

    // Weapon 0: damage 30-40 (+2.8 a step, +8.8 the level-up), dispersion 0.3 (-0.02), reload 1.4 s (-0.06),
    // ammo 90 (+9). At level 5 the next value is what the level-up adds; a levelled weapon adds nothing.
    [Theory]
    [InlineData(0, 0, false, "35 + 2.8")]
    [InlineData(1, 0, false, "70 + 2")]
    [InlineData(2, 0, false, "42.9 + 1.9")]
    [InlineData(3, 0, false, "90 + 9")]
    [InlineData(0, 5, false, "49 + 8.8")]
    [InlineData(0, 5, true, "57.8 + 0")]
    public void TheArmoryShowsAStatAndWhatItsNextUpgradeAdds(int statId, int level, bool leveled, string shown)
    {
        Assert.Equal(shown, Shown(statId, level, leveled));
    }
}
