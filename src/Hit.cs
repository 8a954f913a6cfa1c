/*
 * A melee hit skill on a single target. exec scales the owner's attack animation to 1/atkspd
 * seconds and queues the caster visual at once, the effects at tiggerTime of the animation, and
 * doCallBack at its end; applying the effects sets back so the skill destroys itself when its
 * timers run out.
 */
using UnityEngine;

public class HitArg{
	public string aniName;
	public Vector3 pos;	//施法者特效偏移量
	public string resource;
	public float tiggerTime;
	//命中逻辑
	public int effCount;
	public int[] effs;
}
public class Hit : Skill {
	public HitArg arg;
	private GameObject hitObj;
	private Animation animation;

	// Update is called once per frame
	void Update () {
		behaviour();
	}
	
	public override void initArg(){
		//通过arg反射HitArg,并且从config.skillArgs 取值
		arg = (HitArg)Skill.createArg(typeof(HitArg),config.skillArgs);
	}
	public override void  exec(){
		initArg();
		//加入到Manager
		TestCreate.instance.skills.Add(this);
		// The target is hit without any range check.
		hits.Add(target);
		animation = owner.GetComponent<Animation>();
		cancelPauseInvoke(null);
		owner.cancelPauseInvoke(null);
		owner.waitTime = config.clod;
		//播放动画
		animation[arg.aniName].speed = animation[arg.aniName].length * owner.atkspd;
		float endTime = animation[arg.aniName].length / animation[arg.aniName].speed;
		
		float tiggerTime = endTime * arg.tiggerTime;
		if(animation.IsPlaying(arg.aniName)){
			animation.Stop();
		}
		animation.Play(arg.aniName);
		cancelPauseInvoke(null);
		
		// With endTime 1 and tiggerTime 0.3 the effects apply 0.3 s in.
		addPauseInvoke(execEff,"execEff",tiggerTime);
		addPauseInvoke(showHit,"showHit",0f);
		addPauseInvoke(doCallBack,"doCallBack",endTime);
	}
	
	public override float pauseOtherTime(){
		return 1f;
	}
	
	public override void  skilldestory(){
		base.skilldestory();
		cancelPauseInvokeALL(null);
		if(hitObj!=null){
			Destroy(hitObj);
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Cancelling destroys at once; base.skilldestory still fires the user callback if it has not
	/// run and no scallBack is set.
	/// </summary>
	public override void cancel(){
		skilldestory();
	}
	
	public override  void pause(){
		isPause = true;
		if(hitObj!=null){
			TestCreate.instance.pauseGameObject(hitObj);
		}
	}
	
	public  override void resume(){
		isPause = false;
		if(hitObj!=null){
			TestCreate.instance.resumeGameObject(hitObj);
		}
	}
	
	private void showHit(){
		if(arg.resource!=null && ! string.Empty.Equals(arg.resource)){
			hitObj = TestCreate.instance.loadByPath(arg.resource);
			hitObj.transform.SetParent(owner.transform);
			hitObj.transform.position = owner.transform.position+arg.pos;
			addPauseInvoke(hitObj ,1f);
		}
		
	}
	
	private void execEff(){
		for(int i=0;i<arg.effCount;i++){
			for(int j=0;j<hits.Count;j++){
				Effect en = Effect.execEffect(arg.effs[i],config.level,isMajor,owner,hits[j]);
				en.exec();
			}
		}
		back = skilldestory;
	}
}
