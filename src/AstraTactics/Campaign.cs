/*
 * Holds the whole serializable campaign state: a persistent roster of operatives, the units on the
 * current battlefield and a flat cover grid. A squad unit refers back to its operative through its
 * roster index; enemies keep the default of -1.
 */
using System.Collections.Generic;using UnityEngine;
namespace AstraTactics{
[System.Serializable]public class Operative{public string name;public string role;public int xp;public int wounds;}
[System.Serializable]public class Unit{public int id;public string name;public string role;public bool enemy;public int x,z,hp,maxHp,medkits,roster=-1,ap=2,ammo=4,grenades=1;public bool overwatch,hunker;public bool Alive=>hp>0;}
[System.Serializable]public class Campaign{public int tech,armor,credits=100,missions,wins,threat,sector,round,rng=17483;public string phase="base",log="Welcome to Outpost Kestrel. Equip your team, then deploy.";
 /// <summary>
 /// cover is indexed x+z*Size; 0 is open ground, 1 half cover and 2 full cover.
 /// </summary>
 public int schema=1;public List<Operative> roster=new List<Operative>();public List<Unit> units=new List<Unit>();public int[] cover=new int[TacticsRules.Size*TacticsRules.Size];
 public static Campaign New(){var campaign=new Campaign();var names=new[]{"VALE","PATCH","ROOK","ECHO"};var roles=new[]{"Ranger","Medic","Gunner","Scout"};for(int i=0;i<4;i++)campaign.roster.Add(new Operative{name=names[i],role=roles[i]});return campaign;}}
}
