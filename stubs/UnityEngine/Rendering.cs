// Stand-in for the Unity engine, which can't be had here: the camera's projection, and the meshes,
// renderers and lights, which hold what they are given and draw nothing.
using System.Collections.Generic;using System.Linq;
namespace UnityEngine{
public enum CameraClearFlags{Skybox=1,SolidColor=2}
public enum LightType{Spot,Directional,Point}
public enum LightShadows{None,Hard,Soft}
public enum ShadowQuality{Disable,HardOnly,All}
public static class RenderSettings{public static Color ambientLight;}
public static class QualitySettings{public static ShadowQuality shadows;public static float shadowDistance;}
/// <summary>
/// Orthographic only, the projection src/ sets: screen pixels count from the bottom left, and the
/// view is orthographicSize high each way from its centre within the viewport rect.
/// </summary>
public class Camera:Component{public bool orthographic;public float orthographicSize=5;public CameraClearFlags clearFlags;public Color backgroundColor;public Rect rect=new Rect(0,0,1,1);
 public static Camera main=>FindObjectsOfType<Camera>().FirstOrDefault(c=>c.tag=="MainCamera");
 Rect Pixels=>new Rect(rect.x*Screen.width,rect.y*Screen.height,rect.width*Screen.width,rect.height*Screen.height);
 public Vector3 WorldToScreenPoint(Vector3 position){var r=Pixels;var q=transform.rotation;var d=position-transform.position;float h=orthographicSize,w=h*r.width/r.height;
  return new Vector3(r.x+r.width*(.5f+Vector3.Dot(d,q*Vector3.right)/(2*w)),r.y+r.height*(.5f+Vector3.Dot(d,q*Vector3.up)/(2*h)),Vector3.Dot(d,q*Vector3.forward));}
 public Ray ScreenPointToRay(Vector3 position){var r=Pixels;var q=transform.rotation;float h=orthographicSize,w=h*r.width/r.height;
  return new Ray(transform.position+q*Vector3.right*(((position.x-r.x)/r.width-.5f)*2*w)+q*Vector3.up*(((position.y-r.y)/r.height-.5f)*2*h),q*Vector3.forward);}}
public class Mesh:Object{public Vector3[] vertices,normals;public int[] triangles;
 public void RecalculateNormals(){normals=new Vector3[vertices.Length];for(int i=0;i+2<triangles.Length;i+=3){var a=vertices[triangles[i]];var n=Vector3.Cross(vertices[triangles[i+1]]-a,vertices[triangles[i+2]]-a);for(int k=0;k<3;k++)normals[triangles[i+k]]+=n;}
  for(int i=0;i<normals.Length;i++)normals[i]=normals[i].normalized;}}
public class Material:Object{}
public class MaterialPropertyBlock{internal readonly Dictionary<string,Color> colors=new();public void SetColor(string name,Color value)=>colors[name]=value;public Color GetColor(string name)=>colors.GetValueOrDefault(name);}
public class MeshFilter:Component{public Mesh sharedMesh;}
public class MeshRenderer:Component{public Material sharedMaterial;MaterialPropertyBlock block;public void SetPropertyBlock(MaterialPropertyBlock properties)=>block=properties;
 public void GetPropertyBlock(MaterialPropertyBlock dest){dest.colors.Clear();if(block!=null)foreach(var c in block.colors)dest.colors[c.Key]=c.Value;}}
public class Light:Component{public LightType type;public float intensity;public LightShadows shadows;}
}
