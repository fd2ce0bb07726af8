/*
 * Tests for TacticsRules on a campaign from Campaign.New(). Each test edits the state directly,
 * then checks the bools the rules return and the fields they change. Battle builds a deployed
 * sector through the rules. Duel builds a battle-phase board by hand with no deployment, so the
 * only cover is what each test lays down.
 */
using System.Linq;using AstraTactics;using Xunit;
/// <summary>
/// The rules that the jobs rest on, on boards set up for each case.
/// </summary>
public class RulesTests{
 /// <summary>
 /// The win count is set to the sector first, because Deploy refuses any sector other than the
 /// current win count.
 /// </summary>
 static TacticsRules Battle(int sector=0){var r=new TacticsRules(Campaign.New());r.C.wins=sector;r.Deploy(sector);return r;}
 /// <summary>
 /// An open board with one operative (VALE, xp 3) at (5,2) and one raider at (5,8).
 /// </summary>
 static (TacticsRules,Unit,Unit) Duel(){var r=new TacticsRules(Campaign.New());r.C.phase="battle";r.C.roster[0].xp=3;
  // Both units stand in column 5, six rows apart, so cover placed in that column sits on the line
  // of fire.
  var a=new Unit{id=0,roster=0,name="VALE",x=5,z=2,hp=10,maxHp=10};var b=new Unit{id=10,enemy=true,name="RAIDER 1",x=5,z=8,hp=5,maxHp=5};r.C.units.AddRange(new[]{a,b});return (r,a,b);}
 /// <summary>
 /// Sector 1 is refused while wins is 0, and a second Deploy(0) is refused once the battle has
 /// started.
 /// </summary>
 [Fact]public void SectorsDeployInOrderOnlyWhileTheCampaignRuns(){var r=new TacticsRules(Campaign.New());Assert.False(r.Deploy(1));Assert.True(r.Deploy(0));Assert.False(r.Deploy(0));
  // Back at base, a threat of 5 blocks deployment, and a win count of 3 still refuses sector 3.
  r.C.phase="base";r.C.threat=5;Assert.False(r.Deploy(0));r.C.threat=0;r.C.wins=3;Assert.False(r.Deploy(3));}
 [Fact]public void CoverLiesInRowsThreeToEightOutsideTheMiddleColumns(){var r=Battle();Assert.Equal(1,r.Tile(1,3));Assert.Equal(2,r.Tile(3,4));Assert.Equal(2,r.Tile(-1,0));
  // The board is 12 by 12 with index x+z*12, so i/12 is the row and i%12 the column; the index is
  // the failure message.
  for(int i=0;i<144;i++)if(r.C.cover[i]!=0)Assert.True(i/12>=3&&i/12<=8&&i%12>=1&&i%12<=10&&i%12!=5&&i%12!=6,i.ToString());}
 [Fact]public void StartingHpCountsArmorXpAndWounds(){var c=Campaign.New();c.armor=1;c.roster[0].xp=9;c.roster[0].wounds=1;c.roster[1].xp=30;c.wins=2;new TacticsRules(c).Deploy(2);
  Assert.Equal(new[]{13,15,12,12},c.units.Take(4).Select(u=>u.hp));Assert.Equal(2,c.units[1].medkits);
  Assert.Equal(new[]{"RAIDER 1:7","RAIDER 2:7","WARDEN:10","RAIDER 4:7","RAIDER 5:7"},c.units.Skip(4).Select(u=>u.name+":"+u.hp));}
 [Fact]public void ResearchCosts60Then100Then140UpToLevelThreeAndMedbayNeedsWounds(){var c=Campaign.New();c.credits=325;var r=new TacticsRules(c);
  // Three levels cost 60+100+140=300, leaving 25 of 325, and a fourth level is refused.
  for(int i=0;i<3;i++)Assert.True(r.Upgrade(true));Assert.False(r.Upgrade(true));Assert.Equal((3,25),(c.armor,c.credits));Assert.False(r.Upgrade(false));
  // Recover is refused until someone is wounded, then takes the last 25 credits.
  Assert.False(r.Recover());c.roster[2].wounds=1;Assert.True(r.Recover());Assert.Equal(0,c.credits);}
 [Fact]public void MovesCostOneApOrTwoToDashAroundCoverAndUnits(){var r=Battle();var vale=r.C.units[0];var echo=r.C.units[3];
  // MoveCost gives 0 for a cell that can't be entered, 1 for a single move and 2 for a dash.
  Assert.Equal(1,r.MoveCost(vale,3,2));Assert.Equal(0,r.MoveCost(vale,3,3));Assert.Equal(0,r.MoveCost(vale,5,1));Assert.Equal(6,r.Reachable(vale)[3+5*12]);Assert.Equal(2,r.MoveCost(vale,3,5));
  Assert.Equal(1,r.MoveCost(echo,10,5));Assert.Equal(0,r.MoveCost(echo,9,11));
  // The dash spends both AP, so the next move is refused.
  Assert.True(r.Move(vale,3,5));Assert.Equal((3,5,0),(vale.x,vale.z,vale.ap));Assert.False(r.Move(vale,3,6));}
 [Fact]public void OverwatchFiresOnceAtAMoverWithFifteenLessAim(){var r=Battle();var echo=r.C.units[3];var raider=r.C.units[4];raider.x=9;raider.z=8;raider.overwatch=true;
  // One overwatch shot clears the flag and uses one round, leaving 3.
  Assert.True(r.Move(echo,9,3));Assert.False(raider.overwatch);Assert.Equal(3,raider.ammo);Assert.Contains("RAIDER 1 > ECHO: MISS (42%)",r.C.log);}
 [Fact]public void HitChanceFallsWithRangeCoverAndHunkerAndNeedsSight(){var (r,a,b)=Duel();r.C.cover[5+7*12]=1;Assert.Equal(63,r.HitChance(a,b));
  // Hunkering cuts 63 to 38; moving to (2,8) flanks the cover at (5,7) and raises the chance to
  // 91.
  b.hunker=true;Assert.Equal(38,r.HitChance(a,b));b.hunker=false;a.x=2;a.z=8;Assert.Equal(91,r.HitChance(a,b));
  a.x=4;a.z=7;r.C.cover[6+8*12]=2;Assert.Equal(1,r.CoverAgainst(b,a));a.x=6;a.z=7;Assert.Equal(2,r.CoverAgainst(b,a));
  // Full cover on the line gives 0, and so does (1,2) with the board clear.
  a.x=5;a.z=2;r.C.cover[5+7*12]=2;Assert.Equal(0,r.HitChance(a,b));r.C.cover[5+7*12]=0;a.x=1;a.z=2;Assert.Equal(0,r.HitChance(a,b));
  // At xp 10 the chance tops out at 95, while a hunkered target behind cover still leaves 10.
  a.x=5;a.z=7;r.C.roster[0].xp=10;Assert.Equal(95,r.HitChance(a,b));r.C.cover[5+12]=1;Assert.Equal(10,r.HitChance(b,new Unit{x=5,z=0,hp=1,hunker=true,roster=0}));}
 [Fact]public void FireSpendsTheTurnAndAKillGivesXp(){var (r,a,b)=Duel();a.z=7;r.C.roster[0].xp=5;r.C.tech=1;Assert.True(r.Fire(a,b));
  // With tech 1, the first shot takes the raider from 5 to 1 and ends the turn. A Gunner with 2 AP
  // then kills it, and xp goes from 5 to 7.
  Assert.Equal((0,3,1,5),(a.ap,a.ammo,b.hp,r.C.roster[0].xp));a.role="Gunner";a.ap=2;Assert.True(r.Fire(a,b));Assert.False(b.Alive);Assert.Equal(7,r.C.roster[0].xp);Assert.False(r.Fire(a,b));}
 [Fact]public void GrenadeHitsEveryoneWithinOneAndClearsCover(){var (r,a,b)=Duel();b.z=6;b.hp=4;var c=new Unit{id=1,roster=1,x=5,z=4,hp=10,maxHp=10};r.C.units.Add(c);r.C.cover[4+5*12]=r.C.cover[3+5*12]=2;
  // (5,8) is refused. The blast at (5,5) reaches (5,4) and (5,6) but not the thrower at (5,2), and
  // it clears cover at (4,5) but not (3,5).
  Assert.False(r.Grenade(a,5,8));Assert.True(r.Grenade(a,5,5));Assert.Equal((10,0,6,0),(a.hp,b.hp,c.hp,a.grenades));Assert.Equal((0,2),(r.C.cover[4+5*12],r.C.cover[3+5*12]));Assert.Equal(("won",5),(r.C.phase,r.C.roster[0].xp));}
 [Fact]public void MedkitHealsTheWeakestAdjacentAllyUpToFull(){var (r,a,b)=Duel();a.medkits=1;a.hp=9;var c=new Unit{id=1,roster=1,x=6,z=2,hp=2,maxHp=10};var far=new Unit{id=2,roster=2,x=8,z=2,hp=1,maxHp=10};r.C.units.AddRange(new[]{c,far});
  // The adjacent ally at 2 HP gains 5. The ally three cells away and the healer at 9 are
  // untouched.
  Assert.True(r.Heal(a));Assert.Equal((9,7,1,0,1),(a.hp,c.hp,far.hp,a.medkits,a.ap));Assert.False(r.Heal(a));}
 [Fact]public void EnemyTurnShootsFromAGoodSpotOrAdvancesThenTheSquadActs(){var r=Battle();var vale=r.C.units[0];vale.ap=0;var near=r.C.units[4];near.x=4;near.z=2;var far=r.C.units[5];
  // The raider beside VALE fires without moving, while the far one advances.
  r.EnemyTurn();Assert.Equal((4,2,3),(near.x,near.z,near.ammo));Assert.True(far.z<10);Assert.Equal(2,r.C.round);Assert.All(r.C.units.Where(u=>!u.enemy),u=>Assert.Equal(2,u.ap));}
 [Fact]public void WinningPaysAndCoolsTheThreatWhileLosingRaisesIt(){var r=Battle(1);r.C.threat=2;var vale=r.C.units[0];vale.hp=vale.maxHp/2-1;r.C.units[1].hp=0;
  // Winning sector 1 pays 240, cools the threat from 2 to 1 and counts one mission.
  foreach(var e in r.C.units.Where(u=>u.enemy))e.hp=0;r.CheckOutcome();Assert.Equal(("won",240,2,1,1),(r.C.phase,r.C.credits,r.C.wins,r.C.threat,r.C.missions));
  // VALE, below half HP, and the fallen second operative are wounded, and only the survivors gain
  // xp.
  Assert.Equal(new[]{1,1,0,0},r.C.roster.Select(o=>o.wounds));Assert.Equal(new[]{1,0,1,1},r.C.roster.Select(o=>o.xp));
  Assert.True(r.Debrief());Assert.Equal(("base",0),(r.C.phase,r.C.units.Count));Assert.False(r.Debrief());
  // Retreating sets 125 credits, raises the threat from 4 to 5 and leaves VALE's xp at 0.
  r=Battle();r.C.threat=4;Assert.True(r.Retreat());Assert.Equal(("lost",125,5,0),(r.C.phase,r.C.credits,r.C.threat,r.C.roster[0].xp));Assert.False(r.Retreat());}
}
