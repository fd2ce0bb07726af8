/*
 * Keeps one tactics campaign per signed-in profile, saves it to PlayerPrefs, and draws the whole
 * game with immediate-mode GUI. A profile change clears the old campaign and starts a load. Send
 * writes or reads the stored JSON and passes a built reply straight to ReceiveCampaign, which
 * validates it and builds Rules from it. Player input runs rule calls through Act; a successful
 * action marks the campaign dirty. Update then autosaves once the short wait has passed. While a
 * request is pending, unsaved changes exist, a conflict is raised or the wait is running, Busy
 * disables every action button.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
public class TacticsGame : MonoBehaviour
{
    public AstraTactics.Campaign State { get; private set; }
    public AstraTactics.TacticsRules Rules { get; private set; }
    public Material WorldMaterial;
    public bool ShowProfile;
    /// <summary>
    /// Each profile's campaign is kept under this key followed by "/" and its id, so profiles on
    /// this computer never share a save slot.
    /// </summary>
    public const string LocalSaveKey="astra-breach-desktop-save-v1";
    const string SaveLocation="local";
    /// <summary>
    /// pending holds the id of the request in flight, or "" when none is open. target is -1 when no
    /// enemy is chosen. cloudRevision counts saves made in this session and resets to 0 on a
    /// profile change.
    /// </summary>
    TacticsView view;PublicProfile commander;int selected,target=-1,cloudRevision,requestNumber;
    string pending="",pendingAction="",sync="Sign in to access your campaign.",mode="move";
    /// <summary>
    /// conflict stops autosaving until the player presses Retry or Reload. waitUntil is an unscaled
    /// time that holds off the next save and the next action.
    /// </summary>
    bool dirty,conflict,help,showLog,confirmRetreat,confirmReset;float waitUntil;
    readonly Color accent=new Color(.69f,.94f,.38f),panel=new Color(.035f,.065f,.095f,.97f);
    GUIStyle small,label,title,button,tiny;Vector2 logScroll;
    void Awake(){view=gameObject.AddComponent<TacticsView>();view.Initialize(WorldMaterial);}
    public void SetProfile(PublicProfile profile)
    {
        // Signing out drops the campaign and rules and hides the view, so no data from the
        // previous commander stays on screen.
        if(profile==null){commander=null;State=null;Rules=null;pending="";dirty=false;conflict=false;ShowProfile=false;view.SetVisible(false);sync="Signed out. Campaign hidden.";Observe();return;}
        // Passing the same profile again only refreshes commander and does not reload. That keeps
        // unsaved in-memory changes.
        bool changed=commander==null||commander.id!=profile.id;commander=profile;
        if(changed){State=null;Rules=null;pending="";cloudRevision=0;dirty=false;conflict=false;help=false;showLog=false;confirmReset=false;confirmRetreat=false;view.SetVisible(false);Load();}
    }
    /// <summary>
    /// A load is refused while another request is open, because ReceiveCampaign accepts only the
    /// reply whose requestId equals pending.
    /// </summary>
    void Load(){if(commander==null||pending!="")return;Send("load");}
    void Send(string action)
    {
        // Each request gets a fresh increasing id, so a reply to an earlier request no longer
        // matches pending and is dropped.
        pending=(++requestNumber).ToString();pendingAction=action;sync=action=="load"?"Loading local campaign…":"Saving campaign…";
        var msg=new CloudRequest{action=action,profileId=commander.id,revision=cloudRevision.ToString(),
            state=action=="save"?JsonUtility.ToJson(State):"",requestId=pending};
        try{
            // The save is written before the reply is built, so the read-back below returns the
            // state that was just stored. A load finds "" when the profile has no save yet.
            if(action=="save"){PlayerPrefs.SetString(LocalSaveKey+"/"+msg.profileId,msg.state);PlayerPrefs.Save();}
            // The reply is delivered synchronously, so pending is already cleared again when Send
            // returns. A save reports the revision plus one; for example revision 3 becomes 4.
            ReceiveCampaign(JsonUtility.ToJson(new CloudReply{profileId=commander.id,
                state=PlayerPrefs.GetString(LocalSaveKey+"/"+msg.profileId,""),revision=cloudRevision+(action=="save"?1:0),
                error="",requestId=pending}));
        }catch(Exception){pending="";conflict=true;
            sync="Local save failed. Check available disk space and permissions, then retry.";}
    }
    [UnityEngine.Scripting.Preserve]
    public void ReceiveCampaign(string json)
    {
        CloudReply response;try{response=JsonUtility.FromJson<CloudReply>(json);}catch(Exception){sync="Invalid save response. Reload local save.";pending="";return;}
        // Replies for another profile, or with an outdated request id, are ignored without
        // touching pending.
        if(commander==null||response.profileId!=commander.id||response.requestId!=pending)return;
        string action=pendingAction;pending="";
        // An error keeps the current State and sets conflict, so no further autosave runs until
        // the player acts.
        if(!string.IsNullOrEmpty(response.error)){sync=response.error;conflict=true;Observe();return;}
        cloudRevision=response.revision;
        if(action=="load")
        {
            try
            {
                // An empty stored string starts a fresh campaign instead of failing.
                State=string.IsNullOrEmpty(response.state)?AstraTactics.Campaign.New():JsonUtility.FromJson<AstraTactics.Campaign>(response.state);
                // Every structural check funnels into the catch below, so any save that is
                // malformed or has a different shape is rejected as a whole. The checks include
                // schema 1, exactly 4 roster entries, and a cover array of Size*Size cells.
                if(State==null||State.schema!=1||State.roster==null||State.roster.Count!=4||State.cover==null||State.cover.Length!=AstraTactics.TacticsRules.Size*AstraTactics.TacticsRules.Size||State.units==null)throw new Exception();
                // Shot is wired to the view on every new Rules instance, including the
                // new-campaign path, so that shots can be traced visually.
                Rules=new AstraTactics.TacticsRules(State);Rules.Shot=view.Trace;
                // Selection falls to the first living squad unit, or 0 when none is alive.
                selected=State.units.FirstOrDefault(u=>!u.enemy&&u.Alive)?.id??0;target=-1;dirty=false;conflict=false;mode="move";view.SetVisible(true);Rebuild();
            }
            catch(Exception){State=null;Rules=null;sync="Unsupported save. No data was overwritten.";conflict=true;Observe();return;}
        }
        else dirty=false;
        sync="Local campaign ready / saved on this computer";conflict=false;Observe();
    }
    /// <summary>
    /// Autosave fires at most once per request. Because Send clears dirty synchronously, a save at
    /// t=10.25 after a change at t=10.0 unblocks input on the next frame.
    /// </summary>
    void Update(){if(dirty&&!conflict&&pending==""&&commander!=null&&Time.unscaledTime>=waitUntil)Send("save");}
    void OnApplicationQuit(){FlushLocalSave();}
    void OnApplicationPause(bool paused){if(paused)FlushLocalSave();}
    /// <summary>
    /// These hooks save at once and ignore waitUntil, so a pending change is not lost when the app
    /// quits, pauses or loses focus.
    /// </summary>
    void OnApplicationFocus(bool focused){if(!focused)FlushLocalSave();}
    void FlushLocalSave(){
        if(dirty&&!conflict&&pending==""&&commander!=null&&State!=null)Send("save");
    }
    /// <summary>
    /// Mathf.Max keeps a longer pause set beforehand. For example, the 0.6 s set by ending a turn
    /// is not shortened to 0.25 s.
    /// </summary>
    void Changed(){dirty=true;waitUntil=Mathf.Max(waitUntil,Time.unscaledTime+.25f);sync="Saving shortly…";
        // Outside battle the move, grenade and shoot modes make no sense, so the mode and target
        // reset.
        if(State.phase!="battle"){mode="move";target=-1;}
        // If the selected operative died during the action, selection moves to a living one so the
        // side panel shows a unit.
        if(Selected==null||!Selected.Alive)selected=State.units.FirstOrDefault(u=>!u.enemy&&u.Alive)?.id??0;
        Rebuild();Observe();}
    void Rebuild(){if(State!=null)view.Rebuild(State,Rules,selected);}
    AstraTactics.Unit Selected=>State?.units.Find(u=>u.id==selected&&!u.enemy&&u.Alive);
    /// <summary>
    /// Because dirty counts as busy, each action must be saved before the next one is accepted.
    /// </summary>
    bool Busy=>pending!=""||dirty||conflict||Time.unscaledTime<waitUntil;
    /// <summary>
    /// A rule call that returns false is treated as rejected, so nothing is marked for saving.
    /// </summary>
    void Act(Func<bool> action){if(Busy)return;if(action())Changed();}
    /// <summary>
    /// Selecting only refreshes the highlights and does not rebuild the board, and it does not mark
    /// the campaign dirty.
    /// </summary>
    void Select(AstraTactics.Unit u){selected=u.id;target=-1;mode="move";view.Highlights(Rules,selected);Observe();}
    /// <summary>
    /// Styles are built lazily on the first OnGUI call, since GUI.skin can only be read inside
    /// OnGUI.
    /// </summary>
    void Styles(){if(label!=null)return;label=new GUIStyle(GUI.skin.label){fontSize=16,wordWrap=true,richText=false};
        label.normal.textColor=new Color(.86f,.91f,.94f);small=new GUIStyle(label){fontSize=12};tiny=new GUIStyle(label){fontSize=10};
        title=new GUIStyle(label){fontSize=28,fontStyle=FontStyle.Bold};button=new GUIStyle(GUI.skin.button){fontSize=13,richText=false,wordWrap=true,alignment=TextAnchor.MiddleCenter};
        button.normal.textColor=Color.white;}
    void Box(Rect rect,Color color){Color old=GUI.color;GUI.color=color;GUI.DrawTexture(rect,Texture2D.whiteTexture);GUI.color=old;}
    void Text(float x,float y,float w,float h,string value,GUIStyle style=null){GUI.Label(new Rect(x,y,w,h),value,style??label);}
    /// <summary>
    /// The button ANDs with the outer GUI.enabled, so overlays that disable the GUI also disable
    /// it, and the outer state is restored afterward.
    /// </summary>
    bool Button(float x,float y,float w,float h,string text,bool enabled=true,bool primary=false){bool old=GUI.enabled;GUI.enabled=old&&enabled;Color c=GUI.backgroundColor;GUI.backgroundColor=primary?accent:new Color(.28f,.4f,.48f);bool r=GUI.Button(new Rect(x,y,w,h),text,button);GUI.backgroundColor=c;GUI.enabled=old;return r;}
    void OnGUI()
    {
        // All layout uses a virtual 1000×620 canvas scaled to the screen. On a 2000×1240 window,
        // for example, every unit becomes 2 pixels.
        Styles();GUI.matrix=Matrix4x4.Scale(new Vector3(Screen.width/1000f,Screen.height/620f,1));
        if(ShowProfile){if(Button(770,20,200,35,"Return to command"))ShowProfile=false;return;}
        Box(new Rect(0,0,1000,78),panel);Text(22,10,560,35,"ASTRA  /  BREACH PROTOCOL",title);Text(24,48,600,22,commander==null?"ORIGINAL TURN-BASED TACTICS":"COMMANDER "+commander.displayName+"   /   OUTPOST KESTREL",small);
        if(Button(730,18,115,34,"How to play")){help=!help;}if(Button(855,18,125,34,"Your profile",commander!=null))ShowProfile=true;
        if(commander==null){Box(new Rect(0,78,1000,542),panel);Text(130,195,760,65,"THE COLONY NEEDS A COMMANDER",title);Text(130,275,720,70,"Sign in on the website to load your private campaign. Your profile supplies the commander identity; no credentials enter Unity.");return;}
        // With no campaign loaded, the sync message doubles as the headline. That message can be
        // an unsupported save or a load in progress.
        if(State==null){Box(new Rect(0,78,1000,542),panel);Text(100,200,800,90,sync,title);if(Button(350,350,300,45,"Retry local load",pending=="")){conflict=false;Load();}return;}
        // Base and battle controls go inert while the help or log overlay is open, because the
        // overlays draw on top of them.
        GUI.enabled=!help&&!showLog;
        if(State.phase=="base")BaseUI(); else BattleUI();GUI.enabled=true;
        Box(new Rect(0,594,1000,26),new Color(.025f,.04f,.06f));Text(15,597,715,22,sync,tiny);
        // Retry is offered only when unsaved changes exist. Clearing waitUntil lets Update resend
        // on the next frame. Reload discards the unsaved changes.
        if(conflict){if(Button(735,596,115,21,"Retry save",dirty)){conflict=false;waitUntil=0;}if(Button(855,596,135,21,"Reload local",true)){dirty=false;conflict=false;Load();}}
        if(help)HelpUI();if(showLog){Box(new Rect(65,85,870,495),new Color(.025f,.045f,.075f,.995f));Text(90,105,800,40,"COMBAT TELEMETRY / NEWEST FIRST",title);logScroll=GUI.BeginScrollView(new Rect(90,160,815,335),logScroll,new Rect(0,0,790,900));GUI.Label(new Rect(0,0,780,900),State.log,label);GUI.EndScrollView();if(Button(90,525,815,35,"RETURN TO BATTLE",true,true))showLog=false;}
    }
    void BaseUI()
    {
        // Reaching 3 wins takes priority over the threat headline, so a finished campaign shows as
        // complete even at threat 5.
        Box(new Rect(0,78,1000,516),panel);Text(25,93,700,42,State.wins>=3?"COLONY SECURED / CAMPAIGN COMPLETE":(State.threat>=5?"OUTPOST LOST / CAMPAIGN ENDED":"COMMAND CENTER"),title);Text(25,137,920,28,"SALVAGE  "+State.credits+"     |     SECTORS  "+State.wins+" / 3     |     THREAT  "+State.threat+" / 5     |     OPERATIONS  "+State.missions,small);
        string[] names={"DUSTLINE DEPOT","GLASSHARBOR RELAY","THE FRACTURE ENGINE"},detail={"Clear the cargo district.\n3 raiders / 100 salvage","Break the relay perimeter.\n4 raiders / 140 salvage","Destroy the synthetic command.\n5 hostiles / 180 salvage"};
        // Only the sector whose index equals the win count can deploy, so sectors unlock strictly
        // in order, and none deploy once threat reaches 5.
        for(int s=0;s<3;s++){float x=25+s*323;Box(new Rect(x,185,306,155),new Color(.075f,.12f,.155f));Box(new Rect(x,185,306,4),s<State.wins?accent:new Color(.2f,.5f,.6f));Text(x+14,198,280,23,"0"+(s+1)+"  /  "+names[s],small);Text(x+14,233,280,50,detail[s],small);int sector=s;if(Button(x+14,294,278,32,s<State.wins?"SECURED":(s==State.wins?"DEPLOY SQUAD":"LOCKED"),!Busy&&s==State.wins&&State.threat<5,true))Act(()=>Rules.Deploy(sector));}
        Text(25,357,450,25,"SQUAD / PERSISTENT SERVICE RECORD",small);for(int i=0;i<4;i++){var op=State.roster[i];Text(25,389+i*34,475,30,op.name+"   "+op.role+"   XP "+op.xp+"   "+(op.wounds>0?"WOUNDED (-2 HP)":"READY"),small);}
        Text(530,357,440,25,"RESEARCH & SUPPORT",small);
        // The upgrade cost rises by 40 per level: 60 salvage at level 0, 100 at level 1 and 140 at
        // level 2.
        if(Button(530,388,440,37,"Pulse weapons "+State.tech+"/3  (+1 damage)  /  "+(60+State.tech*40)+" salvage",!Busy&&State.tech<3&&State.credits>=60+State.tech*40&&State.wins<3&&State.threat<5))Act(()=>Rules.Upgrade(false));
        if(Button(530,432,440,37,"Composite armor "+State.armor+"/3  (+2 HP)  /  "+(60+State.armor*40)+" salvage",!Busy&&State.armor<3&&State.credits>=60+State.armor*40&&State.wins<3&&State.threat<5))Act(()=>Rules.Upgrade(true));
        if(Button(530,476,440,37,"Medbay / Heal all wounds / 25 salvage",!Busy&&State.credits>=25&&State.roster.Any(o=>o.wounds>0)))Act(()=>Rules.Recover());
        // Reset needs two clicks: the first arms confirmReset and the second replaces State and
        // Rules, then queues a save through Changed.
        Text(25,542,695,44,State.log.Split('\n')[0],small);if(Button(765,542,205,35,confirmReset?"CONFIRM NEW CAMPAIGN":"New campaign",!Busy)){if(confirmReset){State=AstraTactics.Campaign.New();Rules=new AstraTactics.TacticsRules(State);Rules.Shot=view.Trace;confirmReset=false;Changed();}else confirmReset=true;}
    }
    void BattleUI()
    {
        // BattleUI also runs after a battle ends (phase not "battle"). In that case the controls
        // stay visible but disabled, under the end-of-mission overlay.
        bool battle=State.phase=="battle";float x=20,y=84,w=590,h=26;
        Text(x,y,w,h,"SECTOR "+(State.sector+1)+"  /  ROUND "+State.round+"   •   ELIMINATE ALL HOSTILES",small);
        if(Button(630,83,105,26,"Combat log"))showLog=true;Text(20,113,715,22,State.log.Split('\n')[0],tiny);
        Box(new Rect(750,78,250,516),panel);var u=Selected;Text(768,92,215,28,u==null?"SQUAD STATUS":u.name+" / "+u.role,small);Text(768,123,215,40,u==null?"No active operative":"HP "+u.hp+"/"+u.maxHp+"   AP "+u.ap+"/2\nAMMO "+u.ammo+"/4  GRENADES "+u.grenades,small);
        // Every operative action needs the squad to be idle and at least 1 AP left.
        bool usable=battle&&!Busy&&u!=null&&u.ap>0;
        if(Button(768,172,101,32,mode=="move"?"• MOVE":"Move",usable))mode="move";
        if(Button(879,172,103,32,mode=="grenade"?"• GRENADE":"Grenade",usable&&u.grenades>0))mode="grenade";
        if(Button(768,211,101,32,"Overwatch",usable&&u.ammo>0))Act(()=>Rules.Overwatch(u));
        if(Button(879,211,103,32,"Reload",usable&&u.ammo<4))Act(()=>Rules.Reload(u));
        if(Button(768,250,101,32,"Hunker",usable))Act(()=>Rules.Hunker(u));
        if(Button(879,250,103,32,"Medkit",usable&&u.medkits>0))Act(()=>Rules.Heal(u));
        Text(768,294,215,25,"TARGETS / HIT PROBABILITY",tiny);int ti=0;
        // A hit chance of 0 is shown as no line of sight. Choosing a target switches to shoot mode
        // without spending anything.
        foreach(var e in State.units.Where(v=>v.enemy&&v.Alive)){int hit=u==null?0:Rules.HitChance(u,e);string cov=u==null?"":(Rules.CoverAgainst(e,u)>0?" COVER":" FLANK");if(Button(768,320+ti*33,214,28,(target==e.id?"> ":"")+e.name+"  "+(hit==0?"NO LOS":hit+"%")+cov,battle)){target=e.id;mode="shoot";Observe();}ti++;}
        // Firing requires ammo and a nonzero hit chance on a still-living target, so a target that
        // has been killed leaves the button disabled.
        var victim=State.units.Find(v=>v.id==target&&v.Alive);if(Button(768,489,214,37,"FIRE / ends operative turn",usable&&victim!=null&&u.ammo>0&&Rules.HitChance(u,victim)>0,true))Act(()=>Rules.Fire(u,victim));
        // Ending the turn calls the rules directly and then sets a 0.6 s wait. Changed keeps that
        // wait because it is longer than its own 0.25 s.
        if(Button(768,535,214,37,Busy?"SYNCING…":"END SQUAD TURN",battle&&!Busy,true)){Rules.EnemyTurn();waitUntil=Time.unscaledTime+.6f;Changed();}

        // Labels are skipped when the cell projects outside the map area. The health bar width is
        // 46*hp/maxHp; for example 3/6 HP gives 23 units.
        foreach(var v in State.units.Where(v=>v.Alive)){Vector2 s=view.ScreenCell(v.x,v.z);if(s.x<20||s.x>726||s.y<126||s.y>482)continue;Box(new Rect(s.x-23,s.y-36,46,5),new Color(.05f,.07f,.1f));Box(new Rect(s.x-23,s.y-36,46f*v.hp/v.maxHp,5),v.enemy?new Color(.95f,.28f,.4f):accent);Text(s.x-35,s.y-51,90,18,v.enemy?v.name:v.name+" "+new string('•',v.ap),tiny);}
        Box(new Rect(0,499,750,95),panel);int i=0;
        foreach(var op in State.units.Where(v=>!v.enemy)){if(Button(12+i*183,512,173,47,(op.id==selected?"▶ ":"")+op.name+" / "+op.role+"\n"+(op.Alive?"HP "+op.hp+"   AP "+op.ap+"   "+(op.overwatch?"WATCH":""):"EXTRACTED"),op.Alive))Select(op);i++;}
        Text(15,566,570,26,mode=="grenade"?"GRENADE: click tile within 5. Blast radius 1. Friendly fire!":"Click operative to select; blue tiles = 1 AP, gold = 2 AP dash.",tiny);
        // Retreat uses the same two-click confirmation as a reset.
        if(Button(610,566,125,23,confirmRetreat?"CONFIRM RETREAT":"Retreat",battle&&!Busy)){if(confirmRetreat){confirmRetreat=false;Act(()=>Rules.Retreat());}else confirmRetreat=true;}
        if(battle&&!Busy&&!help&&!showLog&&Event.current.type==EventType.MouseDown&&Event.current.button==0){
            if(new Rect(0,135,748,361).Contains(Event.current.mousePosition)){
                // The mouse position is in the scaled 1000×620 space, so it is multiplied back to
                // real pixels before picking a cell.
                Vector2 pos=new Vector2(Event.current.mousePosition.x*Screen.width/1000f,Event.current.mousePosition.y*Screen.height/620f);int hx,hz;
                // Grenade mode claims any click before unit checks. A friendly unit is then
                // selected, an enemy is targeted, and an empty cell is treated as a move.
                if(view.Pick(pos,out hx,out hz)){var clicked=Rules.At(hx,hz);if(mode=="grenade"&&u!=null)Act(()=>Rules.Grenade(u,hx,hz));else if(clicked!=null&&!clicked.enemy)Select(clicked);
                    else if(clicked!=null&&clicked.enemy){target=clicked.id;mode="shoot";Observe();}else if(u!=null)Act(()=>Rules.Move(u,hx,hz));}
                // The click is consumed so other GUI handling in the same pass does not react to
                // it again.
                Event.current.Use();
            }
        }
        // Debrief applies the battle outcome and returns to base. It passes through Act, so it
        // waits for the save to finish.
        if(!battle){Box(new Rect(110,170,560,270),new Color(.03f,.065f,.09f,.99f));Text(140,198,500,50,State.phase=="won"?"SECTOR SECURED":"EMERGENCY EXTRACTION",title);Text(140,261,500,80,State.phase=="won"?"Hostiles neutralized. Salvage and experience added to the campaign. Wounded operatives can recover at the medbay.":"Your squad has been recovered. Threat has increased. Research upgrades, heal wounds, and try again.");if(Button(140,365,500,43,"RETURN TO COMMAND",!Busy,true))Act(()=>Rules.Debrief());}
    }
    void HelpUI(){Box(new Rect(65,85,870,495),new Color(.025f,.045f,.075f,.995f));Text(90,106,750,38,"FIELD MANUAL / BREACH PROTOCOL",title);Text(90,158,815,335,"OBJECTIVE  Clear three sectors before colony threat reaches five.\n\nMOVEMENT  Each operative has 2 action points. Blue tiles cost 1; gold tiles dash for 2. Scout moves 5 tiles/AP; others move 4. Occupied tiles and cover block movement.\n\nCOMBAT  Select a red hostile or target button, then FIRE. Shooting consumes all remaining AP and 1 ammo. Crates reduce incoming hit chance by 20; columns by 40 and block line of sight. Flank to bypass directional cover. Range is 9 tiles.\n\nABILITIES  Overwatch reacts to enemy movement (-15 aim). Hunker adds 25 defense until next turn. Reload costs 1 AP. Grenades deal 4 guaranteed damage within 1 tile, destroy cover, and hurt allies. The medic heals self/adjacent allies for 5 HP using 1 AP.\n\nCAMPAIGN  Wins give salvage and XP. Research boosts squad damage/HP. Wounded operatives deploy with -2 HP until treated. Defeat/retreat raises threat, but operatives are recovered. Actions autosave; wait for local save confirmation before closing the game.",small);if(Button(90,525,815,35,"UNDERSTOOD / RETURN TO GAME",true,true))help=false;}
    void Observe(){}
}
