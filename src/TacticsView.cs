/*
 * Draws the campaign as a 3D board built from two generated meshes with one shared material, each
 * part tinted by a property block. Initialize must run first to make the meshes, camera and light.
 * Rebuild then replaces the whole scene from campaign state, adding move highlights during battle.
 * Pick and ScreenCell convert between cells and top-origin screen positions, and Trace shows brief
 * shot effects.
 */
using System;using System.Collections.Generic;using UnityEngine;using AstraTactics;
public class TacticsView:MonoBehaviour{
 public Camera ViewCamera;Transform world;Mesh cube,octahedron;Material surface;readonly List<GameObject> transient=new List<GameObject>();readonly Dictionary<int,Transform> figures=new Dictionary<int,Transform>();readonly Dictionary<int,Vector3> destinations=new Dictionary<int,Vector3>();
 /// <summary>
 /// Each cell is one world unit, so cell x,z sits at world x,z and y is height.
 /// </summary>
 public static Vector3 Cell(int x,int z,float y=0)=>new Vector3(x,y,z);
 /// <summary>
 /// The camera draws to the left three quarters of the screen, between 19% and 87% of its height,
 /// aimed at the board centre.
 /// </summary>
 public void Initialize(Material material){surface=material;cube=BoxMesh();octahedron=DiamondMesh();ViewCamera=Camera.main;if(ViewCamera==null){ViewCamera=new GameObject("Tactical Camera").AddComponent<Camera>();ViewCamera.tag="MainCamera";}ViewCamera.orthographic=true;ViewCamera.orthographicSize=9.2f;ViewCamera.transform.position=new Vector3(18,22,-15);ViewCamera.transform.LookAt(new Vector3(5.5f,0,5.5f));ViewCamera.clearFlags=CameraClearFlags.SolidColor;ViewCamera.backgroundColor=new Color(0.035f,0.062f,0.085f);ViewCamera.rect=new Rect(0,0.19f,0.75f,0.68f);RenderSettings.ambientLight=new Color(.55f,.63f,.73f);var light=new GameObject("Colony sunlight").AddComponent<Light>();light.type=LightType.Directional;light.intensity=1.25f;light.transform.rotation=Quaternion.Euler(50,-30,0);light.shadows=LightShadows.Soft;QualitySettings.shadows=ShadowQuality.All;QualitySettings.shadowDistance=50;}
 /// <summary>
 /// All faces share the eight corners, so the recalculated normals are averaged and the edges shade
 /// softly.
 /// </summary>
 Mesh BoxMesh(){var m=new Mesh{name="Astra procedural cube"};m.vertices=new[]{new Vector3(-.5f,-.5f,-.5f),new Vector3(.5f,-.5f,-.5f),new Vector3(.5f,.5f,-.5f),new Vector3(-.5f,.5f,-.5f),new Vector3(-.5f,-.5f,.5f),new Vector3(.5f,-.5f,.5f),new Vector3(.5f,.5f,.5f),new Vector3(-.5f,.5f,.5f)};m.triangles=new[]{0,2,1,0,3,2,1,2,6,1,6,5,5,6,7,5,7,4,4,7,3,4,3,0,3,7,6,3,6,2,4,0,1,4,1,5};m.RecalculateNormals();return m;}
 Mesh DiamondMesh(){var m=new Mesh{name="Astra synthetic core"};m.vertices=new[]{Vector3.up*.7f,Vector3.down*.7f,Vector3.left*.5f,Vector3.right*.5f,Vector3.forward*.5f,Vector3.back*.5f};m.triangles=new[]{0,4,3,0,2,4,0,5,2,0,3,5,1,3,4,1,4,2,1,2,5,1,5,3};m.RecalculateNormals();return m;}
 /// <summary>
 /// The property block colours each part while leaving the shared material unchanged.
 /// </summary>
 GameObject Part(string label,Vector3 position,Vector3 scale,Color color,Transform parent,bool diamond=false){var g=new GameObject(label);g.transform.SetParent(parent,false);g.transform.localPosition=position;g.transform.localScale=scale;g.AddComponent<MeshFilter>().sharedMesh=diamond?octahedron:cube;var r=g.AddComponent<MeshRenderer>();r.sharedMaterial=surface;var b=new MaterialPropertyBlock();b.SetColor("_Color",color);r.SetPropertyBlock(b);return g;}
 /// <summary>
 /// Destroy only takes effect at the end of the frame, so the old world is hidden first to keep it
 /// from showing beside the new one.
 /// </summary>
 public void Rebuild(Campaign campaign,TacticsRules rules,int selected){if(world!=null){world.gameObject.SetActive(false);Destroy(world.gameObject);}world=new GameObject("Procedural Colony").transform;figures.Clear();destinations.Clear();Part("Floating foundation",new Vector3(5.5f,-.55f,5.5f),new Vector3(13,.9f,13),new Color(.07f,.1f,.14f),world);
  // Columns 5 and 6 are darker to mark the lane that Deploy keeps free of cover. Full cover is
  // drawn 1.75 high, half cover 0.65.
  for(int z=0;z<TacticsRules.Size;z++)for(int x=0;x<TacticsRules.Size;x++){var color=(x+z)%2==0?new Color(.18f,.25f,.29f):new Color(.21f,.28f,.32f);if(x==5||x==6)color=new Color(.12f,.17f,.21f);Part("Tile "+x+","+z,Cell(x,z,-.045f),new Vector3(.96f,.09f,.96f),color,world);int c=campaign.cover[x+z*TacticsRules.Size];float h=c==0?0:c==2?1.75f:.65f;if(h>0)Part(c==2?"Full cover / power column":"Half cover / cargo crate",Cell(x,z,h/2),new Vector3(.85f,h,.85f),c==2?new Color(.21f,.29f,.38f):new Color(.43f,.46f,.32f),world);if(h>0)Part("Cover stripe",Cell(x,z,h*.75f),new Vector3(.9f,.08f,.9f),c==2?new Color(.15f,.7f,.8f):new Color(.9f,.64f,.2f),world);}
  for(int i=0;i<6;i++){Part("Perimeter antenna",new Vector3(-1.1f,1.2f,i*2),new Vector3(.12f,2.4f,.12f),new Color(.25f,.35f,.42f),world);Part("Beacon",new Vector3(-1.1f,2.45f,i*2),new Vector3(.2f,.15f,.2f),new Color(.3f,.95f,.8f),world);}
  foreach(var u in campaign.units)if(u.Alive)DrawUnit(u);
  if(campaign.phase=="battle")Highlights(rules,selected);}
 void DrawUnit(Unit u){var root=new GameObject(u.name).transform;root.SetParent(world,false);root.localPosition=Cell(u.x,u.z);figures[u.id]=root;
  var body=u.enemy?new Color(.65f,.17f,.3f):new Color(.15f,.49f,.61f);var trim=u.enemy?new Color(1,.35f,.5f):new Color(.65f,.96f,.36f);
  if(u.enemy){Part("Synthetic core",new Vector3(0,.9f,0),new Vector3(.8f,1,.8f),body,root,true);Part("Optic",new Vector3(0,1.1f,-.3f),new Vector3(.42f,.14f,.14f),trim,root);Part("Left leg",new Vector3(-.22f,.26f,0),new Vector3(.16f,.52f,.2f),body,root);Part("Right leg",new Vector3(.22f,.26f,0),new Vector3(.16f,.52f,.2f),body,root);}
  else{Part("Armor",new Vector3(0,.75f,0),new Vector3(.53f,.58f,.34f),body,root);Part("Helmet",new Vector3(0,1.19f,0),new Vector3(.38f,.34f,.35f),new Color(.24f,.34f,.4f),root);Part("Visor",new Vector3(0,1.21f,.18f),new Vector3(.3f,.11f,.035f),trim,root);Part("Left boot",new Vector3(-.16f,.23f,0),new Vector3(.2f,.45f,.24f),new Color(.12f,.18f,.24f),root);Part("Right boot",new Vector3(.16f,.23f,0),new Vector3(.2f,.45f,.24f),new Color(.12f,.18f,.24f),root);Part("Shoulder plate",new Vector3(-.36f,.93f,0),new Vector3(.24f,.24f,.35f),trim,root);Part("Pulse rifle",new Vector3(.36f,.7f,.28f),new Vector3(.15f,.18f,.7f),new Color(.1f,.13f,.18f),root);}
  Part("Team ring",new Vector3(0,.025f,0),new Vector3(.74f,.04f,.74f),trim*.65f,root);}
 /// <summary>
 /// Highlights are parented to world, so Rebuild also removes them.
 /// </summary>
 public void Highlights(TacticsRules rules,int selected){foreach(var g in transient)if(g!=null)Destroy(g);transient.Clear();var unit=rules.C.units.Find(v=>v.id==selected&&v.Alive);if(unit==null)return;var reach=rules.Reachable(unit);
  // Teal marks cells within one move and amber marks dash cells. With 1 AP, a range-4 unit shows
  // only cells up to 4 steps away.
  for(int i=0;i<reach.Length;i++)if(reach[i]>0&&reach[i]<=rules.MoveRange(unit)*unit.ap){var green=reach[i]<=rules.MoveRange(unit);transient.Add(Part("Movement highlight",Cell(i%TacticsRules.Size,i/TacticsRules.Size,.015f),new Vector3(.83f,.018f,.83f),green?new Color(.08f,.42f,.5f):new Color(.43f,.35f,.13f),world));}
  transient.Add(Part("Selected unit",Cell(unit.x,unit.z,.035f),new Vector3(.94f,.035f,.94f),new Color(.75f,1,.3f),world));}
 /// <summary>
 /// The incoming y is flipped from top-origin before the ray is cast onto the ground plane, and
 /// rounding picks the nearest cell.
 /// </summary>
 public bool Pick(Vector2 screen,out int x,out int z){var ray=ViewCamera.ScreenPointToRay(new Vector3(screen.x,Screen.height-screen.y,0));var plane=new Plane(Vector3.up,Vector3.zero);x=z=-1;float d;if(!plane.Raycast(ray,out d))return false;var p=ray.GetPoint(d);x=Mathf.RoundToInt(p.x);z=Mathf.RoundToInt(p.z);return TacticsRules.Inside(x,z);}
 /// <summary>
 /// Scales to a 1000 by 620 space with y measured from the top.
 /// </summary>
 public Vector2 ScreenCell(int x,int z){var s=ViewCamera.WorldToScreenPoint(Cell(x,z,.15f));return new Vector2(s.x/Screen.width*1000,(Screen.height-s.y)/Screen.height*620);}
 /// <summary>
 /// Effects are parented to this component rather than world, so a Rebuild doesn't cut them short.
 /// The beam is a cube stretched along z to the shot length, then turned to face the target.
 /// </summary>
 public void Trace(Unit from,Unit to,bool hit){if(world==null)return;var a=Cell(from.x,from.z,.9f);var b=Cell(to.x,to.z,.8f);var beam=Part("Pulse tracer",(a+b)*.5f,new Vector3(.055f,.055f,Vector3.Distance(a,b)),from.enemy?new Color(1,.2f,.35f):new Color(.55f,1,.25f),transform);beam.transform.LookAt(b);Destroy(beam,.55f);if(hit)Destroy(Part("Impact",b,Vector3.one*.45f,new Color(1,.7f,.2f),transform,true),.45f);}
 public void SetVisible(bool visible){if(world!=null)world.gameObject.SetActive(visible);}
 /// <summary>
 /// Runtime-created meshes aren't freed with their objects, so they are destroyed here.
 /// </summary>
 void OnDestroy(){if(cube!=null)Destroy(cube);if(octahedron!=null)Destroy(octahedron);}
}
