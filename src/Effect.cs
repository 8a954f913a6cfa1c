/*
 * Applies a configured effect from a skill to one target hero, driven by the inherited pausable
 * timers. execEffect loads the EffectConfig by id, attaches the class named by config.effectType
 * to a new GameObject, fills owner, target, level and major flag, and adds it to owner.nowEffs;
 * the caller then calls exec. LoseHp, the damage effect, reads config.args, waits beforTime, then
 * hits once per tick and destroys itself.
 */
using UnityEngine;
public class Effect :  PauseBehaviour
{
	public Hero owner;	//拥有者

	public Hero target;		//目标

	public com.seltavio.bus.adventure.EffectConfig config;  //skill下关联的effect的基础配置

	public SkillCallBack scallBack;

	//例如:配置一个(id=10001)BUFF,有两种等级 :初级,高级 ,则初级对应skillLevel==1 ,高级 skillLevel==2.
	public int skillLevel;

	//是否 大招
	public bool isMajor;

	/// <summary>
	/// Starts true, so doCallBack does nothing until a caller sets this to false.
	/// </summary>
	public bool isCallBack = true;
	/**静态构造
		id effects 表的 主键.
	*/
	public static void initAB(int id,bool load){
		// Builds a bare instance without a GameObject only to run its initAB hook; the instance is
		// not kept, and the type is looked up in the assembly that defines EffectConfig.
		com.seltavio.bus.adventure.EffectConfig config = UIManager.findConfigDao<com.seltavio.bus.adventure.EffectConfigDao>().loadByKey(id);
		//通过effectType(全类名)反射生成该Effect
		Effect en = (Effect)config.GetType().Assembly.CreateInstance(config.effectType);
		en.config = config;
		en.initAB(load);
	}

	public static Effect execEffect(int id,int skillLevel,bool isMajor,Hero owner,Hero target){
		GameObject obj = new GameObject("eff");
		// Kept inactive while the component is added and filled, so Unity runs its Awake and
		// OnEnable only at SetActive(true), with every field already set.
		obj.SetActive(false);
		com.seltavio.bus.adventure.EffectConfig config =UIManager.findConfigDao<com.seltavio.bus.adventure.EffectConfigDao>().loadByKey(id);
		//通过effectType(全类名)反射生成该Effect
		System.Type type = owner.GetType().Assembly.GetType( config.effectType);
		obj.AddComponent(type);
		Effect en =(Effect)obj.GetComponent(type);
		en.skillLevel = skillLevel;
		en.config = config;
		en.owner = owner;
		en.isMajor = isMajor;
		en.target = target;
		obj.SetActive(true);
		// Nothing runs yet; the caller must call exec, which for LoseHp queues the first hit.
		owner.nowEffs.Add(en);
		return en;
	}

	public virtual void initArg () {
		
	}
	
	public virtual void initAB (bool load) {
		
	}
	
	public virtual void  exec(){
		
	}
	
	public virtual void effectDestory(){
		isPause = true;
	}


	public virtual void cancel(){
		isPause = true;
	}
	
	public virtual void pause(){
		isPause = true;
	}
	
	public virtual void resume(){
		isPause = false;
	}
	/// <summary>
	/// Fires at most once while isCallBack stays false: a set scallBack replaces doUserCallBack,
	/// then the flag latches to true.
	/// </summary>
	public virtual void doCallBack(){
		if(!isCallBack){
			if(scallBack==null){
				doUserCallBack();
			}else{
				scallBack();
			}
			isCallBack = true;
		}
	}
	public virtual void  doUserCallBack(){
		target.doAi(0f);
	}
	void OnDestroy(){
		TestCreate.instance.effects.Remove(this);
	}


}

/// <summary>
/// Skill.createArg fills these in field order from comma-separated text; each Vector3 takes three
/// values, so a full entry has 16.
/// </summary>
public class LoseHpArg{
	public int loseType;	//伤害类型 {1:伤害}
	public string hurt;	//伤害公式
	public int time;		//伤害次数
	public float tick;		//伤害间隔
	public float beforTime;	//伤害前摇
	public int getType;	//命中类型 {1:无视加成 , 2:最大加成}
	public float getProp;	//命中几率
	public float getOdds;	//命中几率倍率
	public Vector3 beforePos;	//前摇偏离的位置
	public string beforeResource;	//前摇的Effect特效
	public Vector3 Pos;		//伤害特效偏离的位置
	public string Resource;	//伤害特效的名字
}

public class LoseHp : Effect{

	private LoseHpArg arg;

	private GameObject beforeObj;
	private GameObject obj;
	
	private int leveCount;

	void Update(){
		behaviour();
	}
	public override void initAB (bool load) {
		initArg();
	}
	public override void initArg(){
		//通过arg反射LoseHpArg,并且从config.args 取值
		arg = (LoseHpArg)Skill.createArg(typeof(LoseHpArg),config.args);
	}

	public override void  exec(){
		initArg();
		//加入到Manager
		TestCreate.instance.effects.Add(this);
		// With time=3 hits land at beforTime, +tick and +2*tick; the call at +3*tick finds the
		// count at zero and destroys the effect.
		leveCount = arg.time;
		if(arg.beforeResource!=null && ! string.Empty.Equals(arg.beforeResource)){
			beforeObj = TestCreate.instance.loadByPath(arg.beforeResource);
			beforeObj.transform.position = arg.beforePos;
		}
		addPauseInvoke(startLose,"startLose",arg.beforTime);
	}

	public override void pause(){
		isPause = true;
		TestCreate.instance.pauseGameObject(obj);
		TestCreate.instance.pauseGameObject(beforeObj);
	}
	
	public override void resume(){
		isPause = false;
		TestCreate.instance.resumeGameObject(obj);
		TestCreate.instance.resumeGameObject(beforeObj);
	}

	public override void  effectDestory(){
		cancelPauseInvokeALL(null);
		isPause = true;
		if(beforeObj!=null){
			Destroy(beforeObj);
		}
		if(obj!=null){
			Destroy(obj);
		}
		Destroy(this.gameObject);
	}
	
	public void startLose(){
		if(leveCount==0 || target==null){
			if(beforeObj!=null){
				Destroy(beforeObj);
			}
			if(obj!=null){
				Destroy(obj);
			}
			effectDestory();
			return;
		}
		// The first pass loads the resource only to see whether one is configured; each hit then
		// swaps in a fresh copy parented to the target so it follows it.
		if(obj==null && arg.Resource!=null && !string.Empty.Equals(arg.Resource)){
			obj = TestCreate.instance.loadByPath(arg.Resource);
			obj.SetActive(false);
		}
		//如果上次的特效还在 那么销毁上次的特效
		if(obj!=null){
			Destroy(obj);
			obj = TestCreate.instance.loadByPath(arg.Resource);
			obj.transform.position = target.transform.position;
			obj.transform.SetParent(target.transform);
			obj.SetActive(true);
		}
		loseHp();
		leveCount--;
		addPauseInvoke(startLose,"startLose",arg.tick);
	}


	private void loseHp(){
		target.showTime = 2f;
		//扣血类型
		if(arg.loseType==1){
			float ratio = float.Parse(arg.hurt, System.Globalization.CultureInfo.InvariantCulture);
			int hurt = (int)(owner.atk * ratio);
			hurt = Random.Range((int)(hurt * 0.8f),(int)(hurt*1.1f));
			// Example: atk 100 and hurt 1.5 give 150; the int Random.Range excludes its maximum,
			// so 120 to 164; skillLevel 2 keeps it, 1 halves it, isMajor adds 20%, and results
			// below 1 become 1.
			hurt = (int)(hurt*(skillLevel/2f));
			if(isMajor){
				hurt = (int)(hurt * 1.2f);
			}
			if(hurt<=0){
				hurt = 1;
			}
			target.showHurt(hurt);
			target.hp -= hurt;
			// Energy truncates: 150 damage with owner maxHp 1000 gives 2; a camp 1 owner gets a
			// second grant of at least 18, 20 in all.
			owner.nowEnegry += (int)(hurt*2f/owner.maxHp*8);
			if(owner.camp == 1){
				int addE = (int)(hurt*2f/owner.maxHp*8);
				if(addE<18){
					addE = 18;
				}
				owner.nowEnegry += addE;
			}
			CameraControll.instance.setSlider(owner);
			target.nowEnegry += (int)((float)hurt/owner.maxHp*2);
			if(target.camp == 1){
				int addE = (int)((float)hurt/owner.maxHp*2);
				if(addE<8){
					addE = 8;
				}
				target.nowEnegry += addE;
			}
			CameraControll.instance.setSlider(target);
			// The hurt reaction needs one hit above 40% of the target's maximum hp.
			if(hurt>target.maxHp*0.4){
				target.doHurt();
			}
			if(target.hp<=0){
				target.dead();
			}
		}
	}
}
