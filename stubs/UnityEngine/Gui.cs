// Stand-in for the Unity engine, which can't be had here: the immediate-mode GUI. It draws nothing;
// the drawing pass records each label, box and button in PlayerLoop.Shown.
using System;using System.Collections.Generic;
namespace UnityEngine{
public enum EventType{MouseDown=0,MouseUp=1,Repaint=7,Used=12}
public enum FontStyle{Normal,Bold}
public enum TextAnchor{UpperLeft,MiddleCenter}
/// <summary>
/// The mouse position is the click's window pixel in the units of the current GUI.matrix.
/// </summary>
public class Event{public static Event current;public EventType type;public int button;internal Vector2 pixel;
 public Vector2 mousePosition=>new Vector2(pixel.x/GUI.matrix.m00,pixel.y/GUI.matrix.m11);public void Use()=>type=EventType.Used;}
public class GUIStyleState{public Color textColor;}
public class GUIStyle{public int fontSize;public FontStyle fontStyle;public bool richText,wordWrap;public TextAnchor alignment;public GUIStyleState normal=new GUIStyleState();
 public GUIStyle(){}public GUIStyle(GUIStyle other){fontSize=other.fontSize;fontStyle=other.fontStyle;richText=other.richText;wordWrap=other.wordWrap;alignment=other.alignment;normal.textColor=other.normal.textColor;}}
public class GUISkin{public GUIStyle label=new GUIStyle{fontSize=13,wordWrap=true},button=new GUIStyle{fontSize=13,alignment=TextAnchor.MiddleCenter};}
public class Texture:Object{}
public class Texture2D:Texture{public static Texture2D whiteTexture{get;}=new Texture2D();}
public static class GUI{public static bool enabled;public static Color color,backgroundColor;public static Matrix4x4 matrix;public static GUISkin skin=new GUISkin();
 static Vector2 origin;static readonly Stack<Vector2> views=new();
 internal static void Reset(){enabled=true;color=backgroundColor=Color.white;matrix=Matrix4x4.identity;origin=default;views.Clear();}
 internal static void Draw(Rect r,string text,bool button){if(Event.current.type==EventType.Repaint)PlayerLoop.Shown.Add(new Drawn(text,new Rect((r.x+origin.x)*matrix.m00,(r.y+origin.y)*matrix.m11,r.width*matrix.m00,r.height*matrix.m11),button,enabled));}
 public static void Label(Rect position,string text,GUIStyle style=null)=>Draw(position,text,false);
 public static void Box(Rect position,string text)=>Draw(position,text,false);
 public static void DrawTexture(Rect position,Texture image){}
 /// <summary>
 /// True on a MouseUp inside the rect while enabled and not used; the click is then used.
 /// </summary>
 public static bool Button(Rect position,string text,GUIStyle style=null){Draw(position,text,true);var e=Event.current;
  if(!enabled||e.type!=EventType.MouseUp||!position.Contains(e.mousePosition-origin))return false;e.Use();return true;}
 public static Vector2 BeginScrollView(Rect position,Vector2 scrollPosition,Rect viewRect){views.Push(origin);origin+=new Vector2(position.x-scrollPosition.x,position.y-scrollPosition.y);return scrollPosition;}
 public static void EndScrollView(){origin=views.Pop();}}
public class GUILayoutOption{internal float height;}
/// <summary>
/// Lays labels out top-down in the area, each as high as its lines at its font size; text is
/// measured at half the font size a character, as no font is loaded.
/// </summary>
public static class GUILayout{static Rect area;static float y,scrollEnd;static int flexible=-1;
 public static void BeginArea(Rect screenRect){area=screenRect;y=0;flexible=-1;}
 /// <summary>
 /// What follows a FlexibleSpace is pushed down to the bottom of the area.
 /// </summary>
 public static void EndArea(){var shown=PlayerLoop.Shown;for(int i=flexible;i>=0&&i<shown.Count;i++){var r=shown[i].Rect;r.y+=(area.height-y)*GUI.matrix.m11;shown[i]=shown[i] with{Rect=r};}flexible=-1;}
 public static void Space(float pixels)=>y+=pixels;
 public static void FlexibleSpace()=>flexible=PlayerLoop.Shown.Count;
 public static void Label(string text,GUIStyle style){int size=style.fontSize>0?style.fontSize:13;int lines=text.Split('\n').Length;
  if(style.wordWrap)lines=Math.Max(lines,(int)Math.Ceiling(text.Length*size*.5f/area.width));float h=lines*size*1.3f+4;GUI.Label(new Rect(area.x,area.y+y,area.width,h),text,style);y+=h;}
 public static GUILayoutOption Height(float height)=>new GUILayoutOption{height=height};
 public static Vector2 BeginScrollView(Vector2 scrollPosition,params GUILayoutOption[] options){scrollEnd=y+options[0].height;return scrollPosition;}
 public static void EndScrollView()=>y=scrollEnd;}
}
