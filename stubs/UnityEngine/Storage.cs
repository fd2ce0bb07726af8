// Stand-in for the Unity engine, which can't be had here: PlayerPrefs, kept in a JSON file on this
// computer, and JsonUtility, handed on to System.Text.Json.
using System;using System.Collections.Generic;using System.IO;using System.Linq;using System.Reflection;using System.Text.Encodings.Web;using System.Text.Json;using System.Text.Json.Serialization.Metadata;
namespace UnityEngine{
public static class PlayerPrefs{static string fileName="playerprefs.json";static Dictionary<string,string> values;
 /// <summary>
 /// The file the values are kept in; naming another one reads it afresh.
 /// </summary>
 public static string FileName{get=>fileName;set{fileName=value;values=null;}}
 static Dictionary<string,string> Values=>values??=File.Exists(fileName)?JsonSerializer.Deserialize<Dictionary<string,string>>(File.ReadAllText(fileName)):new();
 public static void SetString(string key,string value)=>Values[key]=value;
 public static string GetString(string key,string defaultValue)=>Values.TryGetValue(key,out var v)?v:defaultValue;
 /// <summary>
 /// Throws when the file can't be written.
 /// </summary>
 public static void Save()=>File.WriteAllText(fileName,JsonSerializer.Serialize(Values,JsonUtility.options));}
/// <summary>
/// Public fields only, no properties; malformed JSON throws ArgumentException.
/// </summary>
public static class JsonUtility{internal static readonly JsonSerializerOptions options=new(){IncludeFields=true,Encoder=JavaScriptEncoder.UnsafeRelaxedJsonEscaping,TypeInfoResolver=new DefaultJsonTypeInfoResolver{Modifiers={t=>{
  if(t.Kind==JsonTypeInfoKind.Object)foreach(var p in t.Properties.Where(p=>p.AttributeProvider is PropertyInfo).ToArray())t.Properties.Remove(p);}}}};
 public static string ToJson(object obj)=>JsonSerializer.Serialize(obj,obj.GetType(),options);
 public static T FromJson<T>(string json){try{return JsonSerializer.Deserialize<T>(json,options);}catch(JsonException e){throw new ArgumentException(e.Message,e);}}}
}
