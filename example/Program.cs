// The host's part, which the Unity engine plays for a real build: it builds the scene, runs the
// player loop of the engine's stand-in, turns typed commands into clicks and calls, and prints the
// screen as text.
using System;using System.Linq;using System.Threading;using UnityEngine;using AstraTactics;
// This is set before any component is added. Whatever the components read from PlayerPrefs then
// comes from this file, and setting the name drops any values loaded before.
PlayerPrefs.FileName=args.Length>0?args[0]:"astra-save.json";
var host=new GameObject("Astra Breach");var game=host.AddComponent<TacticsGame>();host.AddComponent<ProfileBridge>();
// One second of frames runs every Start and draws a first screen to print.
Run(1);Print();
for(string line;(line=Console.ReadLine())!=null;){
 // The split keeps at most three words. Rest is everything after the command word with its spaces
 // kept, so "press DEPLOY SQUAD" presses "DEPLOY SQUAD".
 var word=line.Trim().Split(' ',3,StringSplitOptions.RemoveEmptyEntries);if(word.Length==0)continue;string rest=line.Trim().Substring(word[0].Length).Trim();
 switch(word[0]){
  case "click" when word.Length==3:PlayerLoop.Click(float.Parse(word[1]),float.Parse(word[2]));break;
  // A failed press, like an unknown command, skips the frames and the print below.
  case "press":if(!PlayerLoop.Press(rest)){Console.WriteLine("No button shows \""+rest+"\".");continue;}break;
  // WorldToScreenPoint counts y from the bottom, but Click counts from the top, so y is flipped:
  // at height 620, a cell at s.y 100 is clicked at y 520.
  case "tile" when word.Length==3:var s=Camera.main.WorldToScreenPoint(TacticsView.Cell(int.Parse(word[1]),int.Parse(word[2])));PlayerLoop.Click(s.x,Screen.height-s.y);break;
  case "send" when word.Length>1:host.SendMessage(word[1],word.Length>2?word[2]:null);break;
  case "wait" when word.Length==2:Run(float.Parse(word[1]));break;
  case "pause":PlayerLoop.Broadcast("OnApplicationPause",true);PlayerLoop.Broadcast("OnApplicationPause",false);break;
  case "blur":PlayerLoop.Broadcast("OnApplicationFocus",false);PlayerLoop.Broadcast("OnApplicationFocus",true);break;
  // Quit returns at once. When input simply ends, the loop ends and the same event is sent below.
  case "quit":PlayerLoop.Broadcast("OnApplicationQuit");return;
  default:Console.WriteLine("Commands: click X Y | press TEXT | tile X Z | send METHOD [TEXT] | wait SECONDS | pause | blur | quit");continue;}
 Run(1);Print();}
PlayerLoop.Broadcast("OnApplicationQuit");

// At least one frame runs even for zero seconds. Each frame sleeps 1000/targetFrameRate ms, or 16
// ms at the default of 60 when no rate is set.
void Run(float seconds){var end=Time.unscaledTime+seconds;do{PlayerLoop.Frame();Thread.Sleep(1000/(Application.targetFrameRate>0?Application.targetFrameRate:60));}while(Time.unscaledTime<end);}
void Print(){Console.WriteLine(new string('-',100));
 foreach(var d in PlayerLoop.Shown.Where(d=>d.Text!=""))Console.WriteLine((d.Button?d.Enabled?"[button] ":"[disabled] ":"")+d.Text.Replace("\n"," / ")+"  @"+(int)d.Rect.x+","+(int)d.Rect.y);
 if(game.State!=null&&game.State.phase!="base"&&!game.ShowProfile)Map();}
/// <summary>
/// The board as the scene's renderers show it, read top-down: north (z 11) at the top.
/// </summary>
void Map(){var map=new char[12,12];var rank=new int[12,12];var selected=new bool[12,12];var block=new MaterialPropertyBlock();
 // Each renderer falls in the cell its rounded position names. Renderers off the 12 by 12 board
 // are skipped.
 foreach(var r in UnityEngine.Object.FindObjectsOfType<MeshRenderer>()){var p=r.transform.position;int x=Mathf.RoundToInt(p.x),z=Mathf.RoundToInt(p.z);if(!TacticsRules.Inside(x,z))continue;
  r.GetPropertyBlock(block);string unit=r.transform.parent?.name??"";if(r.name=="Selected unit")selected[x,z]=true;
  // When renderers share a cell, rank decides which character shows: units 4, highlights 3, cover
  // 2, tiles 1. A core shows the last character of its parent's name if it is a digit, so "RAIDER
  // 3" gives '3'. A highlight whose blue exceeds .3 gives '+'.
  var (c,n)=r.name switch{"Armor"=>(unit[0],4),"Synthetic core"=>(char.IsDigit(unit[^1])?unit[^1]:unit[0],4),"Movement highlight"=>(block.GetColor("_Color").b>.3f?'+':'*',3),
   "Full cover / power column"=>('#',2),"Half cover / cargo crate"=>('%',2),_ when r.name.StartsWith("Tile ")=>('.',1),_=>(' ',0)};
  if(n>rank[x,z]){map[x,z]=c;rank[x,z]=n;}}
 // Lower case is applied after every renderer is read, so the unit's letter is what gets lowered;
 // digits stay as they are.
 for(int x=0;x<12;x++)for(int z=0;z<12;z++)if(selected[x,z])map[x,z]=char.ToLower(map[x,z]);
 for(int z=11;z>=0;z--)Console.WriteLine("z"+z.ToString().PadRight(3)+string.Join(" ",Enumerable.Range(0,12).Select(x=>map[x,z])));
 Console.WriteLine("    "+string.Join(" ",Enumerable.Range(0,12).Select(x=>x%10))+"  x");
 Console.WriteLine("Legend: . open  % half cover  # full cover  + 1 AP move  * 2 AP dash  V P R E operatives (lower case: selected)  1-5 raiders  W warden");}
