/*
 * A straight-flying projectile skill. exec plays the owner's attack animation over 1/atkspd
 * seconds and queues the start visual, the projectile at tssj of the animation, and doCallBack at
 * the end. Each unpaused Update moves the projectile along world +z while it stays inside a fixed
 * check rectangle; once it leaves, showBomb removes it at its own position, collects enemies in a
 * bombW by bombH box there, runs every listed effect on each, and hands back to skilldestory for
 * cleanup.
 */
using UnityEngine;

public class YouLingChuanArg{
	public string aniName;	//技能动画的名字

	public int affectSpd;
	public float aniSpd;
	public Vector3 startResourcePos;
	public string startResource;
	
	public float startResourcelife;
	
	public float zdsfsj;		//战斗暂停时间
	
	//出手时间
	public float tssj;
	

	public Vector3 pos;	//投出物 威力 和位置和偏移量
	public string resource;
	public float moveSpd;			//幽灵船 飞行速度
	public float moveDistance;		//幽灵船 飞行距离
	
	public float checkX;
	public float checkY;

	public float checkW;			//幽灵船 碰撞盒宽
	public float checkH;			//幽灵船 碰撞盒高
	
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

public class YouLingChuan : Skill {
	public YouLingChuanArg arg;
	
	private Animation animation;
	
	private GameObject startObj;
	private GameObject ylcObj;
	private GameObject bombObj;
	
	private float bombX;
	private float bombY;

	// Update is called once per frame
	void Update () {
		behaviour();
		if(!isPause && ylcObj!=null){
			bool inFree = checkRect();
			if(!inFree){
				showBomb();
			}else{
				Vector3 pos = ylcObj.transform.position;
				// Movement ignores the LookAt facing set in showYLC: only z advances, and the
				// height is forced to 0.
				Vector3 newPos = new Vector3(pos.x,0,pos.z+Time.deltaTime*arg.moveSpd);
				ylcObj.transform.position = newPos;			}
		}
	}
	
	/// <summary>
	/// The rectangle has its corner at (checkX, checkY) in (z, x) terms and grows by moveDistance
	/// on both z sides: checkX 0, checkW 10, checkY 0, checkH 4, moveDistance 2 keep the ship
	/// flying while z is within -2..12 and x within 0..4.
	/// </summary>
	private bool checkRect(){
		float x = arg.checkX + arg.checkW/2;
		float y = arg.checkY + arg.checkH/2;
		float x1 = ylcObj.transform.position.z;
		float y1 = ylcObj.transform.position.x;
		float xa = Mathf.Abs(x1-x);
		float xb = Mathf.Abs(y1-y);
		return xa<=(arg.checkW/2+arg.moveDistance) && xb<=arg.checkH/2;
	}
	
	/// <summary>
	/// The blast centres on the projectile, not on the target.
	/// </summary>
	private void showBomb(){
		Vector3 pos = ylcObj.transform.position;
		bombX = pos.z;
		bombY = pos.x;
		cancelPauseInvokeG(ylcObj);
		Destroy(ylcObj);
		ylcObj = null;
		
		addHits();
		execEff();
		
		if(arg.bombResource!=null && !string.Empty.Equals(arg.bombResource)){
			bombObj = TestCreate.instance.loadByPath(arg.bombResource);
			bombObj.transform.position = pos + arg.bombPos;
			addPauseInvoke(bombObj ,arg.bombLife);
		}
		//造成伤害
		//执行效果
		//移除技能
	}
	
	void addHits(){
		hits.Clear();
		float x = bombX;
		float y = bombY;
		for(int i=0;i<TestCreate.instance.heros.Count;i++) {
			Hero h = TestCreate.instance.heros[i];
			// Every enemy hero in the box is hit, whatever its hp.
			if(h!=null && h.camp != owner.camp){
				bool isInRange = checkInRange(x,y,arg.bombW,arg.bombH,h.transform.position.z,h.transform.position.x);
				if(isInRange){
					hits.Add(h);
				}
			}
		}
	}
	
	
	public override void initArg(){
		//通过arg反射YouLingChuanArg,并且从config.skillArgs 取值
		arg = (YouLingChuanArg)Skill.createArg(typeof(YouLingChuanArg),config.skillArgs);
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
		animation[arg.aniName].speed = animation[arg.aniName].length * owner.atkspd;
		
		float endTime = animation[arg.aniName].length / animation[arg.aniName].speed;
		if(animation.IsPlaying(arg.aniName)){
			animation.Stop();
		}
		animation.Play(arg.aniName);
		float tiggerTime = endTime * arg.tssj;
		addPauseInvoke(showStart,"showStart",0f);
		addPauseInvoke(showYLC,"showYLC",tiggerTime);
		addPauseInvoke(doCallBack,"doCallBack",endTime);
	}
	
	/// <summary>
	/// Cancelling suppresses the callback and drops queued steps; a ship already flying continues
	/// unless the owner is gone or dead or the target is missing.
	/// </summary>
	public override void cancel(){
		isCallBack = true;
		cancelPauseInvoke(null);
		
		if(startObj!=null){
			Destroy(startObj);
		}
		if(owner==null || owner.hp <=0 || target==null){
			if(ylcObj!=null){
				isPause = true;
				Destroy(ylcObj);
			}
		}
	}
	
	public override  void pause(){
		isPause = true;
		if(startObj!=null){
			TestCreate.instance.pauseGameObject(startObj);
		}
		if(ylcObj!=null){
			TestCreate.instance.pauseGameObject(ylcObj);
		}
		if(bombObj!=null){
			TestCreate.instance.pauseGameObject(bombObj);
		}
	}
	
	public  override void resume(){
		isPause = false;
		if(startObj!=null){
			TestCreate.instance.resumeGameObject(startObj);
		}
		if(ylcObj!=null){
			TestCreate.instance.resumeGameObject(ylcObj);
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
			startObj.transform.position = owner.transform.position+arg.pos;
			startObj.transform.LookAt(target.transform.position);
			addPauseInvoke(startObj ,arg.startResourcelife);
		}
	}
	
	private void showYLC(){
		ylcObj = TestCreate.instance.loadByPath(arg.resource);
		ylcObj.transform.position = owner.transform.position+arg.pos;
		ylcObj.transform.LookAt(target.transform.position);
		// Removes the ship after 30 seconds if it has not yet left the rectangle.
		addPauseInvoke(ylcObj ,30f);
	}
	
	/// <summary>
	/// Each listed effect runs once per hit hero at the skill's config level; back then lets
	/// behaviour call skilldestory once no timers remain.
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
		if(ylcObj!=null){
			Destroy(ylcObj);
		}
		Destroy(this.gameObject);
	}
	
}
