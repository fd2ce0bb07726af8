/*
 * Applies the game rules to a wrapped Campaign by changing its fields directly. Deploy moves the
 * phase from base to battle, Finish moves it to won or lost, and Debrief returns it to base. Each
 * action checks the phase first and returns false when refused. Random outcomes come from Roll,
 * whose seed is stored in the campaign, and hits are reported through the Shot callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace AstraTactics {
  public class TacticsRules {
    public const int Size = 12;
    public readonly Campaign C;
    public Action<Unit, Unit, bool> Shot;
    public TacticsRules(Campaign campaign){ C=campaign; }
    public static int Distance(int ax,int az,int bx,int bz){return Math.Abs(ax-bx)+Math.Abs(az-bz);}
    public static bool Inside(int x,int z){return x>=0&&z>=0&&x<Size&&z<Size;}
    /// <summary>
    /// Off-board cells read as full cover, so movement and sight treat the edge as a wall.
    /// </summary>
    public int Tile(int x,int z){return Inside(x,z)?C.cover[x+z*Size]:2;}
    public Unit At(int x,int z){return C.units.Find(u=>u.Alive&&u.x==x&&u.z==z);}
    /// <summary>
    /// Multiplies the stored seed by 48271 modulo 2147483647 in 64-bit arithmetic, then returns 0
    /// to 99 for comparison against a percentage.
    /// </summary>
    public int Roll(){C.rng=(int)(C.rng*48271L%2147483647L);return C.rng%100;}
    /// <summary>
    /// Newest entries come first, and the oldest text is cut once the log passes 1600 characters.
    /// </summary>
    public void Log(string message){C.log=message+"\n"+C.log;if(C.log.Length>1600)C.log=C.log.Substring(0,1600);}

    public bool Deploy(int sector){
      // Sector has to equal the win count, so sectors are played in order; three wins or a threat
      // of five closes deployment.
      if(C.phase!="base"||C.wins>=3||C.threat>=5||sector!=C.wins)return false;
      C.sector=sector; C.round=1; C.phase="battle"; C.units.Clear(); C.cover=new int[Size*Size];
      for(int z=3;z<=8;z++)for(int x=1;x<Size-1;x++){
        // h of 0 gives full cover and 1 or 2 give half cover, while columns 5 and 6 stay open. For
        // sector 0 at x=1, z=3, h is 40 % 13 = 1, a crate.
        int h=(x*7+z*11+sector*5)%13;
        if(h<3 && (x<5 || x>6))C.cover[x+z*Size]=h==0?2:1;
      }
      for(int i=0;i<4;i++){
        // Armor 1, xp 7 and a wound give 10+2+2-2 = 12 HP.
        var o=C.roster[i];int hp=10+C.armor*2+Math.Min(3,o.xp/3)-(o.wounds>0?2:0);
        C.units.Add(new Unit{id=i,roster=i,name=o.name,role=o.role,x=3+i*2,z=1,hp=hp,maxHp=hp,medkits=o.role=="Medic"?2:0});
      }
      for(int i=0;i<3+sector;i++){
        // Sector n fields 3+n enemies with 5+n HP; in sector 2 the third enemy is a 10 HP
        // Sentinel.
        bool boss=sector==2 && i==2;int hp=boss?10:5+sector;
        C.units.Add(new Unit{id=10+i,enemy=true,name=boss?"WARDEN":"RAIDER "+(i+1),role=boss?"Sentinel":"Raider",x=1+i*2,z=10,hp=hp,maxHp=hp,grenades=0});
      }
      Log("DEPLOYED / Sector "+(sector+1)+". Eliminate all hostiles. Full squad extraction is automatic.");return true;
    }
    public bool Upgrade(bool armor){
      // The three levels cost 60, 100 and 140 credits.
      int level=armor?C.armor:C.tech,cost=60+level*40;
      if(C.phase!="base"||level>=3||C.credits<cost||C.wins>=3||C.threat>=5)return false;
      C.credits-=cost;if(armor)C.armor++;else C.tech++;Log(armor?"Composite armor researched: +2 squad HP.":"Pulse weapons researched: +1 squad damage.");return true;
    }
    public bool Recover(){
      if(C.phase!="base"||C.credits<25||!C.roster.Any(o=>o.wounds>0))return false;
      C.credits-=25;foreach(var o in C.roster)o.wounds=0;Log("Medbay: all operatives cleared for deployment.");return true;
    }

    public int[] Reachable(Unit u){
      // Breadth-first search over open, unoccupied cells: 0 marks the unit's own cell, -1 an
      // unreachable cell.
      int[] d=Enumerable.Repeat(-1,Size*Size).ToArray();if(u==null||!u.Alive)return d;Queue<int> q=new Queue<int>();
      int s=u.x+u.z*Size;d[s]=0;q.Enqueue(s);int[] xs={1,-1,0,0},zs={0,0,1,-1};
      while(q.Count>0){int c=q.Dequeue();int cx=c%Size,cz=c/Size;
        for(int i=0;i<4;i++){int nx=cx+xs[i],nz=cz+zs[i];if(!Inside(nx,nz)||Tile(nx,nz)!=0||At(nx,nz)!=null)continue;int ni=nx+nz*Size;if(d[ni]<0){d[ni]=d[c]+1;q.Enqueue(ni);}}
      }
      return d;
    }
    public int MoveRange(Unit u){return u.role=="Scout"?5:4;}
    public int MoveCost(Unit u,int x,int z){
      if(!Inside(x,z)||At(x,z)!=null)return 0;int d=Reachable(u)[x+z*Size];
      // Both the unit's own cell and unreachable cells return 0. A Scout (range 5) reaching a cell
      // 7 steps away pays 2 AP as a dash.
      if(d<=0||d>MoveRange(u)*2)return 0;return d<=MoveRange(u)?1:2;
    }
    public bool Move(Unit u,int x,int z){
      if(!CanAct(u))return false;int cost=MoveCost(u,x,z);if(cost==0||cost>u.ap)return false;
      int[] field=Reachable(u);List<int> path=new List<int>();
      // Walks back from the destination through neighbours one step nearer; the Distance check
      // rejects index neighbours that wrap across a row end.
      for(int i=x+z*Size;field[i]>0;){
        path.Add(i);int cx=i%Size,cz=i/Size;int next=-1;
        foreach(int n in new[]{i-1,i+1,i-Size,i+Size})if(n>=0&&n<Size*Size&&Distance(cx,cz,n%Size,n/Size)==1&&field[n]==field[i]-1){next=n;break;}
        if(next<0)return false;i=next;
      }
      path.Reverse();u.ap-=cost;u.hunker=false;u.overwatch=false;
      foreach(int step in path){
        u.x=step%Size;u.z=step/Size;
        // Overwatch is cleared before the shot, so each watcher fires at most once per move, at
        // -15 aim.
        foreach(Unit o in C.units.Where(v=>v.Alive&&v.enemy!=u.enemy&&v.overwatch&&v.ammo>0).ToArray())
          if(u.Alive && HitChance(o,u)>0){o.overwatch=false;ResolveShot(o,u,-15);}
        if(!u.Alive)break;
      }
      Log(u.name+(u.Alive?" repositioned"+(cost==2?" (dash).":"."):" fell to overwatch."));CheckOutcome();return true;
    }
    public bool LineOfSight(Unit a,Unit b){
      // Samples four points per cell along the longer axis and rounds each to a cell; only full
      // cover between the endpoints blocks.
      int len=Math.Max(Math.Abs(a.x-b.x),Math.Abs(a.z-b.z))*4;
      for(int i=1;i<len;i++){double f=(double)i/len;int x=(int)Math.Floor(a.x+(b.x-a.x)*f+.5),z=(int)Math.Floor(a.z+(b.z-a.z)*f+.5);
        if((x!=a.x||z!=a.z)&&(x!=b.x||z!=b.z)&&Tile(x,z)==2)return false;}
      return true;
    }
    public int CoverAgainst(Unit target,Unit attacker){
      int dx=attacker.x-target.x,dz=attacker.z-target.z,v=0;
      // Checks the cell beside the target facing the attacker along the dominant axis; on an exact
      // diagonal both count and the higher wins.
      if(Math.Abs(dx)>=Math.Abs(dz)&&dx!=0)v=Math.Max(v,Tile(target.x+Math.Sign(dx),target.z));
      if(Math.Abs(dz)>=Math.Abs(dx)&&dz!=0)v=Math.Max(v,Tile(target.x,target.z+Math.Sign(dz)));
      return v;
    }
    public int HitChance(Unit a,Unit b){
      if(a==null||b==null||!a.Alive||!b.Alive||a.enemy==b.enemy||!LineOfSight(a,b))return 0;int d=Distance(a.x,a.z,b.x,b.z);if(d>9)return 0;
      // Squad xp adds twice its value, capped at 12. Squad xp 3 at range 6 against half cover
      // gives 85+6-8-20 = 63, and the result is held within 10 to 95.
      int v=(a.enemy?65:85+(a.roster>=0?Math.Min(Size,C.roster[a.roster].xp*2):0))-Math.Max(0,d-4)*4
        -CoverAgainst(b,a)*20-(b.hunker?25:0);
      return Math.Max(10,Math.Min(95,v));
    }
    bool CanAct(Unit u){return C.phase=="battle"&&u!=null&&u.Alive&&u.ap>0;}
    public bool Fire(Unit a,Unit b){
      if(!CanAct(a)||a.ammo<=0||HitChance(a,b)==0)return false;
      a.ap=0;a.hunker=false;a.overwatch=false;ResolveShot(a,b,0);CheckOutcome();return true;
    }
    void ResolveShot(Unit a,Unit b,int modifier){
      // The overwatch modifier can push the chance under the normal floor of 10, but never below
      // 5.
      a.ammo--;int chance=Math.Max(5,HitChance(a,b)+modifier);bool hit=Roll()<chance;
      int damage=a.enemy?(a.role=="Sentinel"?4:3):3+C.tech+(a.role=="Gunner"?1:0);
      if(hit)b.hp=Math.Max(0,b.hp-damage);
      Log(a.name+" > "+b.name+": "+(hit?damage+" damage"+(!b.Alive?" / eliminated":""):"MISS")+" ("+chance+"%).");
      if(hit&&!b.Alive&&!a.enemy)C.roster[a.roster].xp++;
      Shot?.Invoke(a,b,hit);
    }
    public bool Reload(Unit u){if(!CanAct(u)||u.ammo>=4)return false;u.ammo=4;u.ap--;Log(u.name+" reloaded.");return true;}
    public bool Overwatch(Unit u){if(!CanAct(u)||u.ammo<=0)return false;u.overwatch=true;u.hunker=false;u.ap=0;Log(u.name+" covering enemy movement (-15 aim).");return true;}
    public bool Hunker(Unit u){if(!CanAct(u))return false;u.hunker=true;u.overwatch=false;u.ap=0;Log(u.name+" hunkered down (+25 defense).");return true;}
    public bool Heal(Unit u){
      if(!CanAct(u)||u.medkits<=0)return false;
      // Range 1 includes the medic's own cell, and the most injured ally in reach is healed first.
      Unit target=C.units.Where(v=>!v.enemy&&v.Alive&&v.hp<v.maxHp&&Distance(u.x,u.z,v.x,v.z)<=1).OrderBy(v=>v.hp).FirstOrDefault();
      if(target==null)return false;target.hp=Math.Min(target.maxHp,target.hp+5);u.medkits--;u.ap--;Log(u.name+" healed "+target.name+" for up to 5 HP.");return true;
    }
    public bool Grenade(Unit u,int x,int z){
      if(!CanAct(u)||u.grenades<=0||!Inside(x,z)||Distance(u.x,u.z,x,z)>5)return false;u.grenades--;u.ap=0;
      // Damages everything in the five-cell cross, allies included, then clears cover in that same
      // cross.
      foreach(Unit v in C.units.Where(v=>v.Alive&&Distance(v.x,v.z,x,z)<=1).ToArray()){v.hp=Math.Max(0,v.hp-4);
        if(!v.Alive&&v.enemy&&!u.enemy)C.roster[u.roster].xp++;Shot?.Invoke(u,v,true);}
      for(int i=0;i<Size;i++)for(int j=0;j<Size;j++)if(Distance(i,j,x,z)<=1)C.cover[i+j*Size]=0;
      Log(u.name+" threw a grenade: 4 damage / cover destroyed / friendly fire enabled.");CheckOutcome();return true;
    }
    public void EnemyTurn(){if(C.phase!="battle")return;
      foreach(Unit e in C.units.Where(v=>v.enemy&&v.Alive)){e.ap=2;e.hunker=false;e.overwatch=false;}
      foreach(Unit e in C.units.Where(v=>v.enemy&&v.Alive).ToArray()){
        if(C.phase!="battle"||!e.Alive)break;
        if(e.ammo==0)Reload(e);
        Unit target=BestTarget(e);
        // Moving happens only for a shot under 60%. Each cell within one move is scored with the
        // enemy placed there temporarily: hit chance minus 3 per step to the nearest squad member,
        // plus 9 per cover level. A 45% chance, 4 steps and half cover score 45-12+9 = 42.
        if(target==null||HitChance(e,target)<60){
          int[] d=Reachable(e);int best=-1;double score=-999;int ox=e.x,oz=e.z;
          for(int i=0;i<Size*Size;i++)if(d[i]>=1&&d[i]<=MoveRange(e)){
            e.x=i%Size;e.z=i/Size;Unit t=BestTarget(e);int dist=C.units.Where(v=>!v.enemy&&v.Alive).Select(v=>Distance(e.x,e.z,v.x,v.z)).DefaultIfEmpty(99).Min();
            double s=(t==null?0:HitChance(e,t))-dist*3+(t==null?0:CoverAgainst(e,t)*9);
            if(s>score){best=i;score=s;}
          }
          // Restoring the position first matters because Move searches paths and triggers
          // overwatch from it.
          e.x=ox;e.z=oz;if(best>=0)Move(e,best%Size,best/Size);
        }
        if(!e.Alive||C.phase!="battle")continue;target=BestTarget(e);
        if(target!=null&&e.ap>0&&e.ammo>0)Fire(e,target);else if(e.ap>0)Overwatch(e);
      }
      if(C.phase!="battle")return;
      foreach(Unit u in C.units.Where(v=>!v.enemy&&v.Alive)){u.ap=2;u.overwatch=false;u.hunker=false;}
      C.round++;Log("ROUND "+C.round+" / Your squad has the initiative.");
    }
    public Unit BestTarget(Unit u){
      // Targets at 3 HP or less get +15, so likely kills are preferred.
      return C.units.Where(v=>v.enemy!=u.enemy&&v.Alive&&HitChance(u,v)>0).OrderByDescending(v=>HitChance(u,v)+(v.hp<=3?15:0)).FirstOrDefault();
    }
    public void CheckOutcome(){if(C.phase!="battle")return;
      if(!C.units.Any(u=>!u.enemy&&u.Alive)){Finish(false);return;}
      if(!C.units.Any(u=>u.enemy&&u.Alive))Finish(true);
    }
    public bool Retreat(){if(C.phase!="battle")return false;Finish(false);return true;}
    void Finish(bool won){
      // A win pays 100 plus 40 per sector; threat stays within 0 to 5.
      C.phase=won?"won":"lost";C.missions++;C.credits+=won?100+C.sector*40:25;
      if(won){C.wins++;C.threat=Math.Max(0,C.threat-1);}else C.threat=Math.Min(5,C.threat+1);
      // Halving is integer: maxHp 13 gives 6, so ending on 5 HP leaves a wound.
      foreach(Unit u in C.units.Where(v=>!v.enemy)){Operative o=C.roster[u.roster];o.wounds=u.hp<u.maxHp/2?1:0;if(u.Alive&&won)o.xp++;}
      Log(won?"SECTOR SECURED. Salvage recovered; survivors promoted.":"EMERGENCY EXTRACTION. Operatives recovered; colony threat increased.");
    }
    public bool Debrief(){if(C.phase!="won"&&C.phase!="lost")return false;C.phase="base";C.units.Clear();return true;}
  }
}
