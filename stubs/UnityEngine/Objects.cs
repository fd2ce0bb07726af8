// Stand-in for the Unity engine, which can't be had here: objects, components and transforms.
using System;using System.Collections.Generic;using System.Linq;using System.Reflection;
namespace UnityEngine{
/// <summary>
/// A destroyed object compares equal to null, as in the engine.
/// </summary>
public class Object{public string name;internal bool destroyed;
 public static void Destroy(Object obj,float t=0){if(obj!=null)PlayerLoop.Destroy(obj,Time.unscaledTime+t);}
 public static T[] FindObjectsOfType<T>()where T:Component=>GameObject.Scene.Where(g=>g.activeInHierarchy).SelectMany(g=>g.components.OfType<T>()).ToArray();
 internal virtual void Remove(){destroyed=true;}
 public static bool operator==(Object a,Object b)=>ReferenceEquals(a?.destroyed==false?a:null,b?.destroyed==false?b:null);
 public static bool operator!=(Object a,Object b)=>!(a==b);
 public override bool Equals(object o)=>o is Object b&&this==b;public override int GetHashCode()=>base.GetHashCode();}
public sealed class GameObject:Object{internal static readonly List<GameObject> Scene=new List<GameObject>();internal readonly List<Component> components=new List<Component>();
 public string tag="Untagged";public bool activeSelf{get;private set;}=true;public Transform transform{get;}
 public bool activeInHierarchy=>activeSelf&&(transform.parent==null||transform.parent.gameObject.activeInHierarchy);
 public GameObject(string name){this.name=name;transform=new Transform{gameObject=this,name=name};components.Add(transform);Scene.Add(this);}
 public void SetActive(bool value)=>activeSelf=value;
 /// <summary>
 /// A new behaviour's Awake runs at once; its Start waits for the next frame.
 /// </summary>
 public T AddComponent<T>()where T:Component,new(){var c=new T{gameObject=this,name=name};components.Add(c);(c as MonoBehaviour)?.Call("Awake");return c;}
 public T GetComponent<T>()where T:Component=>components.OfType<T>().FirstOrDefault();
 public void SendMessage(string methodName,object value=null){foreach(var b in components.OfType<MonoBehaviour>().ToArray())b.Call(methodName,value);}
 internal override void Remove(){if(destroyed)return;foreach(var child in transform.children.ToArray())child.gameObject.Remove();
  foreach(var b in components.OfType<MonoBehaviour>())b.Call("OnDestroy");foreach(var c in components)c.destroyed=true;base.Remove();Scene.Remove(this);transform.SetParent(null,false);}}
public class Component:Object{public GameObject gameObject{get;internal set;}public Transform transform=>gameObject.transform;
 public string tag{get=>gameObject.tag;set=>gameObject.tag=value;}public T GetComponent<T>()where T:Component=>gameObject.GetComponent<T>();}
public class MonoBehaviour:Component{internal bool started;
 /// <summary>
 /// Calls a message method by name, private or public, if the behaviour has one; an exception is
 /// reported and the loop goes on, as in the engine.
 /// </summary>
 internal void Call(string method,object arg=null){var m=GetType().GetMethod(method,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
  try{m?.Invoke(this,m.GetParameters().Length==0?null:new[]{arg});}catch(TargetInvocationException e){Console.Error.WriteLine(e.InnerException);}}}
public class Transform:Component{internal readonly List<Transform> children=new List<Transform>();
 public Transform parent{get;private set;}public Vector3 localPosition,localScale=Vector3.one;public Quaternion localRotation=Quaternion.identity;
 public void SetParent(Transform p,bool worldPositionStays){var pos=position;var rot=rotation;parent?.children.Remove(this);parent=p;p?.children.Add(this);if(worldPositionStays){position=pos;rotation=rot;}}
 public Vector3 position{get=>parent==null?localPosition:parent.TransformPoint(localPosition);set=>localPosition=parent==null?value:parent.InverseTransformPoint(value);}
 public Quaternion rotation{get=>parent==null?localRotation:parent.rotation*localRotation;set=>localRotation=parent==null?value:Quaternion.Inverse(parent.rotation)*value;}
 public Vector3 TransformPoint(Vector3 p){var q=localPosition+localRotation*Vector3.Scale(localScale,p);return parent==null?q:parent.TransformPoint(q);}
 public Vector3 InverseTransformPoint(Vector3 p){var q=Quaternion.Inverse(localRotation)*((parent==null?p:parent.InverseTransformPoint(p))-localPosition);return new Vector3(q.x/localScale.x,q.y/localScale.y,q.z/localScale.z);}
 /// <summary>
 /// Turns the forward axis to the target with no roll, the world's up kept up.
 /// </summary>
 public void LookAt(Vector3 target){var f=(target-position).normalized;rotation=Quaternion.Euler(-(float)Math.Asin(f.y)*Mathf.Rad2Deg,(float)Math.Atan2(f.x,f.z)*Mathf.Rad2Deg,0);}}
}
namespace UnityEngine.Scripting{public class PreserveAttribute:System.Attribute{}}
