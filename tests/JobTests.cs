/*
 * These tests play the game through the Scene helper: they press buttons by text, click board
 * cells and send messages to the host. Afterwards they check the drawn text, button states, the
 * live campaign state and the saved file. Each test starts its own Scene, and the restart tests
 * hand a save path to a second Scene so it loads what the first one wrote.
 */
using System.IO;using System.Linq;using UnityEngine;using Xunit;
/// <summary>
/// One test for each thing a player does, played on the screen as a player plays it.
/// </summary>
public class JobTests{
 [Fact]public void StartsAsTheLocalCommanderOnANewCampaign(){var s=new Scene();Assert.True(s.Shows("COMMANDER Local Commander"));Assert.True(s.Shows("COMMAND CENTER"));Assert.Equal(4,s.Game.State.roster.Count);}
 [Fact]public void WebsiteProfileSwitchesTheCommanderAndLoadsTheCampaign(){var s=new Scene();s.Press("Pulse weapons");
  // Switching profile loads that profile's own campaign, so Ada sees research at 0/3. Back on the
  // local profile, the save holds tech 1 from the first press and armor 0, because the armor was
  // bought under Ada.
  s.Send("ReceiveProfile","{\"id\":\"web-7\",\"username\":\"ada\",\"displayName\":\"Ada\"}");Assert.True(s.Shows("COMMANDER Ada"));Assert.True(s.Shows("Pulse weapons 0/3"));s.Press("Composite armor");
  s.Send("ReceiveProfile","{\"id\":\"desktop-local\",\"displayName\":\"Local Commander\"}");Assert.Equal((1,0),(s.Saved.tech,s.Saved.armor));Assert.True(s.Shows("Pulse weapons 1/3"));}
 /// <summary>
 /// The campaign is hidden in three ways: an empty id, malformed JSON, or ClearProfile with no
 /// argument.
 /// </summary>
 [Theory][InlineData("ReceiveProfile","{\"id\":\"\",\"displayName\":\"Ada\"}")][InlineData("ReceiveProfile","{\"id\":")][InlineData("ClearProfile",null)]
 public void SigningOutHidesTheCampaign(string method,string text){var s=new Scene();s.Send(method,text);Assert.True(s.Shows("THE COLONY NEEDS A COMMANDER"));Assert.Null(s.Game.State);Assert.False(s.Button("Your profile").Enabled);}
 [Fact]public void ProfilePanelShowsTheProfileAndReturns(){var s=new Scene();s.Press("Your profile");
  foreach(var text in new[]{"Local Commander","@local","Offline desktop campaign","Language:  en","Theme:  midnight","Joined:  Offline player","desktop-local"})Assert.True(s.Shows(text),text);
  s.Press("Return to command");Assert.True(s.Shows("COMMAND CENTER"));Assert.False(s.Shows("@local"));}
 /// <summary>
 /// The open manual keeps DEPLOY SQUAD from acting, so the phase stays "base". Later the combat log
 /// keeps the tile click from moving VALE and leaves END SQUAD TURN disabled.
 /// </summary>
 [Fact]public void OverlaysBlockTheControlsBeneath(){var s=new Scene();s.Press("How to play");Assert.True(s.Shows("FIELD MANUAL"));s.Press("DEPLOY SQUAD");Assert.Equal("base",s.Game.State.phase);
  s.Press("UNDERSTOOD");s.Press("DEPLOY SQUAD");s.Press("Combat log");Assert.True(s.Shows("COMBAT TELEMETRY"));s.Tile(3,2);Assert.Equal(1,s.Unit("VALE").z);Assert.False(s.Button("END SQUAD TURN").Enabled);}
 /// <summary>
 /// Salvage falls from 100 to 40, so the first level costs 60, and the label gives 100 as the next
 /// price.
 /// </summary>
 [Fact]public void ResearchCostsSalvageAndRaisesTheNextPrice(){var s=new Scene();s.Press("Pulse weapons");Assert.Equal(1,s.Game.State.tech);
  Assert.True(s.Shows("SALVAGE  40"));Assert.True(s.Shows("Pulse weapons 1/3  (+1 damage)  /  100 salvage"));Assert.False(s.Button("Composite armor").Enabled);}
 /// <summary>
 /// Medbay is disabled while nobody is wounded. After healing, salvage reads 75.
 /// </summary>
 [Fact]public void MedbayHealsAllWounds(){var s=new Scene();Assert.False(s.Button("Medbay").Enabled);s.Game.State.roster[1].wounds=s.Game.State.roster[3].wounds=1;
  s.Press("Medbay");Assert.All(s.Game.State.roster,o=>Assert.Equal(0,o.wounds));Assert.True(s.Shows("SALVAGE  75"));}
 [Fact]public void DeployTakesTheSquadToTheFirstOpenSector(){var s=new Scene();Assert.False(s.Button("LOCKED").Enabled);s.Press("DEPLOY SQUAD");
  Assert.True(s.Shows("SECTOR 1  /  ROUND 1"));Assert.Equal(3,s.Game.State.units.Count(u=>u.enemy));}
 /// <summary>
 /// ROOK is selected by its button, then ECHO by a click on its cell (9,1).
 /// </summary>
 [Fact]public void SelectingAnOperativeHighlightsItsMoveRange(){var s=Scene.Deployed();s.Press("ROOK");Assert.True(s.Shows("ROOK / Gunner"));s.Tile(9,1);Assert.True(s.Shows("ECHO / Scout"));
  var echo=s.Unit("ECHO");var reach=s.Game.Rules.Reachable(echo);var block=new MaterialPropertyBlock();
  // Each lit cell is keyed as x+z*12 and paired with whether its colour is blue. It must match the
  // cells whose reach cost is 1 to 10, blue exactly for costs up to 5, with at least one non-blue
  // dash cell.
  var lit=Scene.Parts("Movement highlight").Select(r=>{r.GetPropertyBlock(block);var (x,z)=Scene.CellOf(r);return (x+z*12,block.GetColor("_Color").b>.3f);}).OrderBy(c=>c).ToArray();
  Assert.Equal(Enumerable.Range(0,144).Where(i=>reach[i]>0&&reach[i]<=10).Select(i=>(i,reach[i]<=5)).ToArray(),lit);Assert.Contains(lit,c=>!c.Item2);
  Assert.Equal((9,1),Scene.CellOf(Scene.Parts("Selected unit").Single()));}
 /// <summary>
 /// The move costs VALE one of its two AP.
 /// </summary>
 [Fact]public void TileClickMovesTheSelectedOperative(){var s=Scene.Deployed();s.Tile(3,2);var vale=s.Unit("VALE");Assert.Equal((3,2,1),(vale.x,vale.z,vale.ap));}
 /// <summary>
 /// Clicking an enemy's cell targets it. With RAIDER 2 targeted, FIRE is disabled; with RAIDER 3 it
 /// works, costing one ammo and all AP.
 /// </summary>
 [Fact]public void TargetThenFire(){var s=Scene.Deployed();s.Press("PATCH");s.Tile(3,10);Assert.True(s.Shows("> RAIDER 2"));Assert.False(s.Button("FIRE").Enabled);
  s.Press("RAIDER 3");s.Press("FIRE");var patch=s.Unit("PATCH");Assert.Equal((3,0),(patch.ammo,patch.ap));Assert.Contains("PATCH > RAIDER 3",s.Game.State.log);}
 [Fact]public void OverwatchReloadHunkerAndMedkit(){var s=Scene.Deployed();s.Press("Overwatch");Assert.True(s.Unit("VALE").overwatch);
  s.Press("ROOK");s.Press("Hunker");Assert.True(s.Unit("ROOK").hunker);
  // Reload refills 1 ammo to 4 for one AP. The medkit raises hp from 4 to 9 and leaves one kit.
  var echo=s.Unit("ECHO");echo.ammo=1;s.Press("ECHO");s.Press("Reload");Assert.Equal((4,1),(echo.ammo,echo.ap));
  var patch=s.Unit("PATCH");patch.hp=4;s.Press("PATCH");s.Press("Medkit");Assert.Equal((9,1),(patch.hp,patch.medkits));}
 /// <summary>
 /// The blast at (3,2) strips the cover at (3,3) and deals 4 damage to VALE, while PATCH is
 /// untouched.
 /// </summary>
 [Fact]public void GrenadeHurtsAllAroundItAndBreaksCover(){var s=Scene.Deployed();Assert.NotEqual(0,s.Game.State.cover[3+3*12]);s.Press("Grenade");s.Tile(3,2);
  var vale=s.Unit("VALE");Assert.Equal((vale.maxHp-4,0),(vale.hp,vale.grenades));Assert.Equal(0,s.Game.State.cover[3+3*12]);Assert.Equal(s.Unit("PATCH").maxHp,s.Unit("PATCH").hp);}
 [Fact]public void EndSquadTurnLetsTheHostilesActThenANewRoundBegins(){var s=Scene.Deployed();s.Press("Hunker");s.Press("END SQUAD TURN");Assert.True(s.Shows("SECTOR 1  /  ROUND 2"));
  // Every hostile has either advanced below z 10 or gone on overwatch, and VALE's AP is back to 2.
  Assert.All(s.Game.State.units.Where(u=>u.enemy),e=>Assert.True(e.z<10||e.overwatch));Assert.Equal(2,s.Unit("VALE").ap);}
 /// <summary>
 /// All hostiles but RAIDER 1 are zeroed. RAIDER 1 is set to 4 hp and moved to (4,3), so one
 /// grenade clears the sector.
 /// </summary>
 [Fact]public void ClearingTheSectorWinsAndPaysOnReturn(){var s=Scene.Deployed();foreach(var e in s.Game.State.units.Where(u=>u.enemy))e.hp=0;var last=s.Unit("RAIDER 1");last.hp=4;last.x=4;last.z=3;
  s.Press("Grenade");s.Tile(4,3);Assert.True(s.Shows("SECTOR SECURED"));s.Press("RETURN TO COMMAND");
  // After the win the DEPLOY SQUAD button is drawn further right than x 300.
  Assert.True(s.Shows("SALVAGE  200     |     SECTORS  1 / 3"));Assert.True(s.Shows("VALE   Ranger   XP 2   READY"));Assert.True(s.Shows("SECURED"));Assert.True(s.Button("DEPLOY SQUAD").Rect.x>300);}
 [Fact]public void RetreatNeedsASecondClick(){var s=Scene.Deployed();s.Press("Retreat");Assert.Equal("battle",s.Game.State.phase);s.Press("CONFIRM RETREAT");Assert.True(s.Shows("EMERGENCY EXTRACTION"));
  // Retreating leaves salvage at 125, secures no sector and shows threat at 1 of 5.
  s.Press("RETURN TO COMMAND");Assert.True(s.Shows("SALVAGE  125     |     SECTORS  0 / 3     |     THREAT  1 / 5"));}
 /// <summary>
 /// The first click only asks; tech stays 1 until the confirm resets the save to tech 0 and 100
 /// salvage.
 /// </summary>
 [Fact]public void NewCampaignNeedsASecondClickAndReplacesTheSave(){var s=new Scene();s.Press("Pulse weapons");s.Press("New campaign");Assert.Equal(1,s.Game.State.tech);
  s.Press("CONFIRM NEW CAMPAIGN");Assert.Equal((0,100),(s.Saved.tech,s.Saved.credits));Assert.True(s.Shows("Pulse weapons 0/3"));}
 [Fact]public void EachActionIsSavedAndIsThereAfterARestart(){var s=new Scene();s.Press("Composite armor");Assert.Equal(1,s.Saved.armor);Assert.True(new Scene(s.Save).Shows("Composite armor 1/3"));}
 [Theory][InlineData("OnApplicationQuit",null)][InlineData("OnApplicationPause",true)][InlineData("OnApplicationFocus",false)]
 public void QuitPauseAndFocusLossSaveAtOnce(string method,object value){var s=new Scene();s.Press("Pulse weapons",false);PlayerLoop.Broadcast(method,value);Assert.Equal(1,s.Saved.tech);}
 /// <summary>
 /// The schema number sits inside the escaped campaign text, hence the backslashes. After reload
 /// the message shows, the retry stays enabled and the file text is unchanged.
 /// </summary>
 [Fact]public void UnsupportedSaveIsReportedAndNotOverwritten(){var s=new Scene();s.Press("Pulse weapons");var text=File.ReadAllText(s.Save).Replace("schema\\\":1","schema\\\":2");File.WriteAllText(s.Save,text);
  s=new Scene(s.Save);Assert.True(s.Shows("Unsupported save. No data was overwritten."));s.Press("Retry local load");Assert.True(s.Button("Retry local load").Enabled);Assert.Equal(text,File.ReadAllText(s.Save));}
 [Fact]public void MalformedCampaignReplyIsReported(){var s=new Scene();s.Send("ReceiveCampaign","{\"state\":");Assert.True(s.Shows("Invalid save response"));}
 /// <summary>
 /// A folder as the save path makes every write fail. Once it is deleted, Retry save writes the
 /// campaign there.
 /// </summary>
 [Fact]public void FailedSaveOffersRetryAndReload(){var folder=Directory.CreateTempSubdirectory().FullName;var s=new Scene(folder);s.Press("Pulse weapons");
  Assert.True(s.Shows("Local save failed"));Assert.True(s.Button("Reload local").Enabled);Directory.Delete(folder);s.Press("Retry save");Assert.Equal(1,s.Saved.tech);}
 [Fact]public void BattlefieldIsBuiltInTheSceneAndPickedThroughTheCamera(){var s=Scene.Deployed();var c=s.Game.State;var view=s.Host.GetComponent<TacticsView>();
  // Full cover parts must stand on exactly the cells with cover 2, and synthetic cores on the
  // hostiles' cells.
  Assert.Equal(Enumerable.Range(0,144).Where(i=>c.cover[i]==2).ToArray(),Scene.Parts("Full cover / power column").Select(r=>{var (x,z)=Scene.CellOf(r);return x+z*12;}).OrderBy(i=>i));
  Assert.Equal(c.units.Where(u=>u.enemy).Select(u=>(u.x,u.z)),Scene.Parts("Synthetic core").Select(Scene.CellOf));
  // Picking each of the 144 cells' screen points must give back the same cell.
  for(int x=0;x<12;x++)for(int z=0;z<12;z++){Assert.True(view.Pick(view.ScreenCell(x,z),out var px,out var pz));Assert.Equal((x,z),(px,pz));}
  // A unit's label is drawn 35 pixels left of and 51 above its cell's screen point.
  var label=PlayerLoop.Shown.First(d=>d.Text=="RAIDER 1");var at=view.ScreenCell(1,10);Assert.Equal((at.x-35,at.y-51),(label.Rect.x,label.Rect.y));
  // Firing leaves a tracer in the scene. After 600 ms and one more frame it has been destroyed.
  s.Press("PATCH");s.Press("RAIDER 3");s.Press("FIRE",false);Assert.Single(Scene.Parts("Pulse tracer"));s.Settle();System.Threading.Thread.Sleep(600);PlayerLoop.Frame();Assert.Empty(Scene.Parts("Pulse tracer"));}
}
