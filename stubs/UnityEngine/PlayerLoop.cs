// Stand-in for the Unity engine, which can't be had here: the player loop, its clock and window, and
// the host's side of them (PlayerLoop), which the example and the tests drive.
using System.Collections.Generic;using System.Diagnostics;using System.Linq;
namespace UnityEngine{
public static class Time{static readonly Stopwatch clock=Stopwatch.StartNew();public static float unscaledTime=>(float)clock.Elapsed.TotalSeconds;}
public static class Application{public static int targetFrameRate=-1;}
public static class Screen{public static int width=1000,height=620;}
/// <summary>
/// What the drawing pass put on the screen: its text, its rect in window pixels from the top left,
/// and, for a button, whether it could be clicked.
/// </summary>
public record Drawn(string Text,Rect Rect,bool Button,bool Enabled);
public static class PlayerLoop{static readonly List<(Object obj,float time)> doomed=new();static readonly Queue<Event> input=new();
 public static readonly List<Drawn> Shown=new();
 internal static void Destroy(Object obj,float time)=>doomed.Add((obj,time));
 static MonoBehaviour[] Behaviours()=>Object.FindObjectsOfType<MonoBehaviour>();
 /// <summary>
 /// A left click at a window pixel from the top left: a MouseDown, then a MouseUp at the same point.
 /// </summary>
 public static void Click(float x,float y){foreach(var type in new[]{EventType.MouseDown,EventType.MouseUp})input.Enqueue(new Event{type=type,pixel=new Vector2(x,y)});}
 /// <summary>
 /// A click at the centre of the first button last drawn whose text contains the given text; false when none does.
 /// </summary>
 public static bool Press(string text){var b=Shown.FirstOrDefault(d=>d.Button&&d.Text.Contains(text));if(b!=null)Click(b.Rect.x+b.Rect.width/2,b.Rect.y+b.Rect.height/2);return b!=null;}
 /// <summary>
 /// One frame: each new behaviour's Start, every Update, OnGUI once for each input event and once to
 /// draw, then the destructions that are due.
 /// </summary>
 public static void Frame(){foreach(var b in Behaviours())if(!b.started){b.started=true;b.Call("Start");}
  foreach(var b in Behaviours())if(!b.destroyed)b.Call("Update");
  while(input.Count>0)Gui(input.Dequeue());Shown.Clear();Gui(new Event{type=EventType.Repaint});
  foreach(var d in doomed.Where(d=>d.time<=Time.unscaledTime).ToArray()){doomed.Remove(d);if(d.obj!=null)d.obj.Remove();}}
 static void Gui(Event e){foreach(var b in Behaviours())if(!b.destroyed){Event.current=e;GUI.Reset();b.Call("OnGUI");}}
 /// <summary>
 /// An application event, such as OnApplicationQuit or OnApplicationPause(true), for every behaviour.
 /// </summary>
 public static void Broadcast(string method,object value=null){foreach(var b in Behaviours())b.Call(method,value);}
 /// <summary>
 /// Destroys every object at once, as when the scene is closed.
 /// </summary>
 public static void Unload(){foreach(var g in GameObject.Scene.Where(g=>g.transform.parent==null).ToArray())g.Remove();doomed.Clear();input.Clear();Shown.Clear();}
}
}
