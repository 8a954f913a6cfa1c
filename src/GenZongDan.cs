/*
 * A homing projectile skill. exec plays the owner's attack animation so it lasts 1/atkspd seconds
 * and queues three timers: the start visual at once, the projectile at tssj of the animation, and
 * doCallBack at its end. Each unpaused Update then steers the projectile toward the target on the
 * ground plane until it is close, when showBomb removes it, gathers living enemies in a bombW by
 * bombH box around the target, runs every listed effect on each, and hands back to skilldestory
 * for cleanup once all timers end.
 */
using UnityEngine;

/// <summary>
/// Field order and types must match the configured comma string; effCount must come right before
/// effs, which takes its length from it.
/// </summary>
public class GenZongDanArg{
	public string aniName;	
	public int affectSpd;
	public float aniSpd;
	public Vector3 startResourcePos;
	public string startResource;
	
	public float startResourcelife;
	
	public float zdsfsj;		//战斗暂停时间
	
	//追踪配置
	//开始追踪的延时
	public float tssj;

	public Vector3 pos;	//投出物 威力 和位置和偏移量
	public string resource;

	public float moveSpd;
	
	public float tiggerR;
	
	//爆炸特效
	public Vector3 bombPos;
	public string bombResource;
	public float bombLife;
	
	//命中逻辑
	public float bombW;
	public float bombH;
	
	public int effCount;
	public int[] effs;
}
public class GenZongDan : Skill {
	public GenZongDanArg arg;
	private Animation animation;
	private GameObject startObj;
	private GameObject gzdObj;
	private GameObject bombObj;
	
	private float bombX;
	private float bombY;
	
	// Update is called once per frame
	void Update () {
		behaviour();
		if(!isPause && gzdObj!=null && target!=null){
			if(needBomb()){
				showBomb();
			}else{
				// Positions are compared on the ground plane with world z as the first coordinate
				// and world x as the second; the height y is left as it is.
				Vector2 from = new Vector2(gzdObj.transform.position.z,gzdObj.transform.position.x);
				Vector2 to = new Vector2(target.transform.position.z,target.transform.position.x);
				Vector2 n = Vector2.MoveTowards(from,to,Time.deltaTime*arg.moveSpd);
				Vector3 newPos = new Vector3(n.y,gzdObj.transform.position.y,n.x);
				gzdObj.transform.position = newPos;
			}
		}
	}
	
	private bool needBomb(){
		float x1 = gzdObj.transform.position.z;
		float y1 = gzdObj.transform.position.x;
		float x2 = target.transform.position.z;
		float y2 = target.transform.position.x;
		float xa = Mathf.Abs(x2-x1);
		float xb = Mathf.Abs(y2-y1);
		// A square test, not a circle: with tiggerR 0.5, offsets of 0.4 on both axes detonate
		// although the real distance is about 0.57.
		return xa<=arg.tiggerR && xb<=arg.tiggerR;
	}
	
	private void showBomb(){
		Vector3 pos = target.transform.position;
		bombX = pos.z;
		bombY = pos.x;
		// Drops the projectile's 30-second removal timer before destroying it, so the timer list
		// can empty and let back run.
		cancelPauseInvokeG(gzdObj);
		
		Destroy(gzdObj);
		gzdObj = null;
		
		addHits();
		execEff();
		if(arg.bombResource!=null && !string.Empty.Equals(arg.bombResource)){
			bombObj = TestCreate.instance.loadByPath(arg.bombResource);
			bombObj.transform.position = pos + arg.bombPos;
			bombObj.transform.LookAt(target.transform.position);
			addPauseInvoke(bombObj ,arg.bombLife);
		}
	}
	void addHits(){
		hits.Clear();
		float x = bombX;
		float y = bombY;
		for(int i=0;i<TestCreate.instance.heros.Count;i++) {
			Hero h = TestCreate.instance.heros[i];
			if(h!=null && h.camp != owner.camp && h.hp>0){
				bool isInRange = checkInRange(x,y,arg.bombW,arg.bombH,h.transform.position.z,h.transform.position.x);
				if(isInRange){
					hits.Add(h);
				}
			}
		}
	}
	
	
	public override void initArg(){
		//通过arg反射GenZongDanArg,并且从config.skillArgs 取值
		arg = (GenZongDanArg)Skill.createArg(typeof(GenZongDanArg),config.skillArgs);
	}
	public override void exec(){
		initArg();
		//加入到Manager
		TestCreate.instance.skills.Add(this);
		animation = owner.GetComponent<Animation>();
		//根据攻击间隔求攻击间隔调整的倍率
		owner.waitTime = config.clod;
		cancelPauseInvoke(null);
		owner.cancelPauseInvoke(null);
		//播放动画
		owner.transform.LookAt(target.transform.position);
		// Speed length*atkspd makes the clip last 1/atkspd seconds: atkspd 0.5 gives endTime 2,
		// and tssj 0.4 then launches the projectile at 0.8 s.
		animation[arg.aniName].speed = animation[arg.aniName].length * owner.atkspd;
		
		float endTime = animation[arg.aniName].length / animation[arg.aniName].speed;
		if(animation.IsPlaying(arg.aniName)){
			animation.Stop();
		}
		animation.Play(arg.aniName);
		float tiggerTime = endTime * arg.tssj;
		addPauseInvoke(showStart,"showStart",0f);
		addPauseInvoke(showGZD,"showGZD",tiggerTime);
		addPauseInvoke(doCallBack,"doCallBack",endTime);
		
	}
	
	/// <summary>
	/// Cancelling suppresses the callback and drops queued steps, but a projectile already in
	/// flight keeps homing unless the owner is gone or dead or the target is missing.
	/// </summary>
	public override void cancel(){
		isCallBack = true;
		cancelPauseInvoke(null);
		if(startObj!=null){
			Destroy(startObj);
		}
		if(owner==null || owner.hp <=0 || target==null){
			if(gzdObj!=null){
				isPause = true;
				Destroy(gzdObj);
			}
		}
	}
	
	public override void pause(){
		isPause = true;
		if(startObj!=null){
			TestCreate.instance.pauseGameObject(startObj);
		}
		if(gzdObj!=null){
			TestCreate.instance.pauseGameObject(gzdObj);
		}
		if(bombObj!=null){
			TestCreate.instance.pauseGameObject(bombObj);
		}
	}
	
	public override void resume(){
		isPause = false;
		if(startObj!=null){
			TestCreate.instance.resumeGameObject(startObj);
		}
		if(gzdObj!=null){
			TestCreate.instance.resumeGameObject(gzdObj);
		}
		if(bombObj!=null){
			TestCreate.instance.resumeGameObject(bombObj);
		}
	}
	
	public override float pauseOtherTime(){
		return arg.zdsfsj;
	}
	
	//Skill
	private void showStart(){
		if(arg.startResource!=null && ! string.Empty.Equals(arg.startResource)){
			startObj = TestCreate.instance.loadByPath(arg.startResource);
			startObj.transform.SetParent(owner.transform);
			startObj.transform.position = owner.transform.position + arg.pos;
			startObj.transform.LookAt(target.transform.position);
			addPauseInvoke(startObj ,arg.startResourcelife);
		}
	}
	
	private void showGZD(){
		gzdObj = TestCreate.instance.loadByPath(arg.resource);
		gzdObj.transform.position = owner.transform.position+arg.pos;
		gzdObj.transform.LookAt(target.transform.position);
		addPauseInvoke(gzdObj ,30f);
	}
	
	/// <summary>
	/// Each listed effect runs once per hit hero with the skill's config level; setting back makes
	/// behaviour call skilldestory once no timers remain, such as the bomb visual's lifetime.
	/// </summary>
	private void execEff(){
		for(int i=0;i<arg.effCount;i++){
			for(int j=0;j<hits.Count;j++){
				Effect en = Effect.execEffect(arg.effs[i],config.level,isMajor,owner,hits[j]);
				en.exec();
			}
		}
		back = skilldestory;
	}
	
	public override void  skilldestory(){
		base.skilldestory();
		cancelPauseInvokeALL(null);
		if(startObj!=null){
			Destroy(startObj);
		}
		if(bombObj!=null){
			Destroy(bombObj);
		}
		if(gzdObj!=null){
			Destroy(gzdObj);
		}
		Destroy(this.gameObject);
	}
}
