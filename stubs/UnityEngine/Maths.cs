// Stand-in for the Unity engine, which can't be had here: the maths types that src/ calls.
using System;
namespace UnityEngine{
public struct Vector2{public float x,y;public Vector2(float x,float y){this.x=x;this.y=y;}
 public static Vector2 operator+(Vector2 a,Vector2 b)=>new Vector2(a.x+b.x,a.y+b.y);public static Vector2 operator-(Vector2 a,Vector2 b)=>new Vector2(a.x-b.x,a.y-b.y);}
public struct Vector3{public float x,y,z;public Vector3(float x,float y,float z){this.x=x;this.y=y;this.z=z;}
 public static Vector3 zero=>default;public static Vector3 one=>new Vector3(1,1,1);public static Vector3 up=>new Vector3(0,1,0);public static Vector3 down=>new Vector3(0,-1,0);
 public static Vector3 right=>new Vector3(1,0,0);public static Vector3 left=>new Vector3(-1,0,0);public static Vector3 forward=>new Vector3(0,0,1);public static Vector3 back=>new Vector3(0,0,-1);
 public static Vector3 operator+(Vector3 a,Vector3 b)=>new Vector3(a.x+b.x,a.y+b.y,a.z+b.z);public static Vector3 operator-(Vector3 a,Vector3 b)=>new Vector3(a.x-b.x,a.y-b.y,a.z-b.z);
 public static Vector3 operator*(Vector3 a,float f)=>new Vector3(a.x*f,a.y*f,a.z*f);public static Vector3 operator*(float f,Vector3 a)=>a*f;
 public static float Dot(Vector3 a,Vector3 b)=>a.x*b.x+a.y*b.y+a.z*b.z;public static Vector3 Cross(Vector3 a,Vector3 b)=>new Vector3(a.y*b.z-a.z*b.y,a.z*b.x-a.x*b.z,a.x*b.y-a.y*b.x);
 public static Vector3 Scale(Vector3 a,Vector3 b)=>new Vector3(a.x*b.x,a.y*b.y,a.z*b.z);public static float Distance(Vector3 a,Vector3 b)=>(a-b).magnitude;
 public float magnitude=>(float)Math.Sqrt(Dot(this,this));public Vector3 normalized=>magnitude>1e-5f?this*(1/magnitude):zero;}
/// <summary>
/// Unity's order: z first, then x, then y; positive x pitches the forward axis down.
/// </summary>
public struct Quaternion{public float x,y,z,w;public Quaternion(float x,float y,float z,float w){this.x=x;this.y=y;this.z=z;this.w=w;}
 public static Quaternion identity=>new Quaternion(0,0,0,1);public static Quaternion Inverse(Quaternion q)=>new Quaternion(-q.x,-q.y,-q.z,q.w);
 static Quaternion Axis(Vector3 a,float degrees){float h=degrees*Mathf.Deg2Rad/2,s=(float)Math.Sin(h);return new Quaternion(a.x*s,a.y*s,a.z*s,(float)Math.Cos(h));}
 public static Quaternion Euler(float x,float y,float z)=>Axis(Vector3.up,y)*Axis(Vector3.right,x)*Axis(Vector3.forward,z);
 public static Quaternion operator*(Quaternion a,Quaternion b)=>new Quaternion(a.w*b.x+a.x*b.w+a.y*b.z-a.z*b.y,a.w*b.y-a.x*b.z+a.y*b.w+a.z*b.x,a.w*b.z+a.x*b.y-a.y*b.x+a.z*b.w,a.w*b.w-a.x*b.x-a.y*b.y-a.z*b.z);
 public static Vector3 operator*(Quaternion q,Vector3 v){var u=new Vector3(q.x,q.y,q.z);var t=2*Vector3.Cross(u,v);return v+q.w*t+Vector3.Cross(u,t);}}
public struct Color{public float r,g,b,a;public Color(float r,float g,float b,float a=1){this.r=r;this.g=g;this.b=b;this.a=a;}
 public static Color white=>new Color(1,1,1);public static Color operator*(Color c,float f)=>new Color(c.r*f,c.g*f,c.b*f,c.a*f);}
public struct Rect{public float x,y,width,height;public Rect(float x,float y,float width,float height){this.x=x;this.y=y;this.width=width;this.height=height;}
 public bool Contains(Vector2 p)=>p.x>=x&&p.x<x+width&&p.y>=y&&p.y<y+height;}
/// <summary>
/// Holds the diagonal only: scale matrices are the only kind src/ builds.
/// </summary>
public struct Matrix4x4{public float m00,m11,m22,m33;public static Matrix4x4 identity=>Scale(Vector3.one);public static Matrix4x4 Scale(Vector3 v)=>new Matrix4x4{m00=v.x,m11=v.y,m22=v.z,m33=1};}
public struct Ray{public Vector3 origin,direction;public Ray(Vector3 origin,Vector3 direction){this.origin=origin;this.direction=direction.normalized;}public Vector3 GetPoint(float distance)=>origin+direction*distance;}
public struct Plane{public Vector3 normal;public float distance;public Plane(Vector3 normal,Vector3 point){this.normal=normal.normalized;distance=-Vector3.Dot(this.normal,point);}
 public bool Raycast(Ray ray,out float enter){float a=Vector3.Dot(ray.direction,normal);enter=0;if(Math.Abs(a)<1e-6f)return false;enter=-(Vector3.Dot(ray.origin,normal)+distance)/a;return enter>0;}}
public static class Mathf{public const float Deg2Rad=(float)(Math.PI/180),Rad2Deg=(float)(180/Math.PI);public static int RoundToInt(float f)=>(int)Math.Round(f);public static float Max(float a,float b)=>Math.Max(a,b);}
}
