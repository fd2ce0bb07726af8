using System;using System.Collections.Generic;using System.IO;using System.Linq;using System.Text.Json;using System.Threading;using UnityEngine;using AstraTactics;using Xunit;
[assembly:Xunit.CollectionBehavior(DisableTestParallelization=true)]
/// <summary>
/// The scene as the example builds it, on a save file of its own, driven through the stand-in's
/// player loop as a player drives it.
/// </summary>
sealed class Scene{public readonly string Save;public readonly GameObject Host;public readonly TacticsGame Game;
 public Scene(string save=null){PlayerLoop.Unload();Save=save??Path.Combine(Directory.CreateTempSubdirectory().FullName,"prefs.json");PlayerPrefs.FileName=Save;
  Host=new GameObject("Astra Breach");Game=Host.AddComponent<TacticsGame>();Host.AddComponent<ProfileBridge>();Settle();}
 public static Scene Deployed(){var s=new Scene();s.Press("DEPLOY SQUAD");return s;}
 /// <summary>
 /// Runs frames until the autosave that an action starts has been written.
 /// </summary>
 public void Settle(){var end=DateTime.Now.AddSeconds(5);for(int i=0;i<2||Shows("Saving shortly")&&DateTime.Now<end;i++){PlayerLoop.Frame();Thread.Sleep(5);}}
 public bool Shows(string text)=>PlayerLoop.Shown.Any(d=>d.Text.Contains(text));
 public Drawn Button(string text)=>PlayerLoop.Shown.First(d=>d.Button&&d.Text.Contains(text));
 public void Press(string text,bool settle=true){Assert.True(PlayerLoop.Press(text),text);if(settle)Settle();else PlayerLoop.Frame();}
 public void Tile(int x,int z){var s=Camera.main.WorldToScreenPoint(TacticsView.Cell(x,z));PlayerLoop.Click(s.x,UnityEngine.Screen.height-s.y);Settle();}
 public void Send(string method,string text=null){Host.SendMessage(method,text);Settle();}
 public Unit Unit(string name)=>Game.State.units.First(u=>u.name==name);
 public static IEnumerable<MeshRenderer> Parts(string name)=>UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r=>r.name==name);
 public static (int,int) CellOf(Component c)=>(Mathf.RoundToInt(c.transform.position.x),Mathf.RoundToInt(c.transform.position.z));
 public Campaign Saved=>JsonUtility.FromJson<Campaign>(JsonSerializer.Deserialize<Dictionary<string,string>>(File.ReadAllText(Save))[TacticsGame.LocalSaveKey+"/desktop-local"]);}
