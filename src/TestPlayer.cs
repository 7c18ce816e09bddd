/*
 * Unit tests of the Player singleton's experience, level, gold and silver rules, starting from
 * zero in Setup.
 */
using UnityEngine;

public class TestPlayer : UnityTest {
    protected override void Setup () {
        Player.Instance.Gold = 0;
        Player.Instance.Exp = 0;
        Player.Instance.Silver = 0;
    }
    protected override void TearDown () {

	}
    public void TestPlayerExpAndLevel()
    {
        // Negative experience is expected to be refused; 200 experience from zero is expected to
        // reach level 2.
        AssertFalse(Player.Instance.AddExp(-100));
        AssertTrue(Player.Instance.AddExp(200));
        AssertEqual(2, Player.Instance.Level);
        // Experience accumulates: 2200 total expects level 5, and 12200 expects level 12.
        Player.Instance.AddExp(2000);
        AssertEqual(5, Player.Instance.Level);

        Player.Instance.AddExp(10000);
        AssertEqual(12, Player.Instance.Level);
        Player.Instance.Exp = 144450;
        AssertEqual(39, Player.Instance.Level);

        // Adding 200000 on top of 144450 expects only level 40, so the test treats 40 as the top
        // level.
        Player.Instance.AddExp(200000);
        AssertEqual(40, Player.Instance.Level);
        
    }
    public void TestAddGold()
    {
    	AssertTrue(Player.Instance.AddGold(2000));
        AssertEqual(2000, Player.Instance.Gold);
        AssertTrue(Player.Instance.AddGold(-1000));
        AssertEqual(1000, Player.Instance.Gold);
        AssertTrue(Player.Instance.AddGold(-1000));
        AssertEqual(0, Player.Instance.Gold);
        // Spending more gold than held must return false and leave the balance at zero.
        AssertFalse(Player.Instance.AddGold(-1000));
        AssertEqual(0, Player.Instance.Gold);

    }
    public void TestAddSilver()
    {
        AssertTrue(Player.Instance.AddSilver(2000));
        AssertEqual(2000, Player.Instance.Silver);
        AssertTrue(Player.Instance.AddSilver(-1000));
        AssertEqual(1000, Player.Instance.Silver);
        AssertTrue(Player.Instance.AddSilver(-1000));
        AssertEqual(0, Player.Instance.Silver);
        AssertFalse(Player.Instance.AddSilver(-1000));
        AssertEqual(0, Player.Instance.Silver);

    }
}
