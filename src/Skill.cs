/*
 * Base class for hero skills built from a HeroSkillConfig row. createSkill attaches the class
 * named by config.skillType to a new GameObject that it leaves inactive, and fills config, owner,
 * target and isMajor; subclasses parse their parameters with createArg and schedule steps on the
 * inherited timers. doCallBack, latched by isCallBack, tells the owner the skill is done, and
 * skilldestory makes sure it has fired.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
public class Skill : PauseBehaviour
{
	public Hero owner;	//拥有者
	
	public Hero target;		//目标
	
	public SkillCallBack scallBack;
	
	public List<Hero> hits =  new List<Hero>();
	
	public com.seltavio.bus.hero.HeroSkillConfig config;
	

	//是否 大招
	public bool isMajor;
	/// <summary>
	/// False means the end-of-skill callback is still owed.
	/// </summary>
	public bool isCallBack = false;
	/*
		判断 x,y ,是否在以w 为宽,h 为高,x,y 为坐标 为锚点的区域内
	*/
	public static bool checkInRange(float x,float y,float w,float h,float hx,float hy){
		//hx , hy
		float minx = x-w/2;
		float maxx = x+w/2;
		
		float miny = y-h/2;
		float maxy = y+h/2;
		return hx>=minx && hx<=maxx && hy>=miny && hy<=maxy;
	}
	//静态方法 , 具体的技能的arg 必须按顺序定义成 inta,floata,vector3a,stringa,int[ ]a,float[ ]a,string[ ].
	public static object createArg(System.Type type,string arg){
		string[] datas = arg.Split(new char[]{','});
		FieldInfo[] fs = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
		// Cursor into datas; a Vector3 field takes three values.
		int c = 0;
		object obj = type.Assembly.CreateInstance(type.FullName);
		for( int index=0;index<fs.Length;index++){
			if(fs[index].FieldType.Equals(typeof(int))){
				fs[index].SetValue(obj, int.Parse(datas[c++]));
			}
			if(fs[index].FieldType.Equals(typeof(float))){
				fs[index].SetValue(obj, float.Parse(datas[c++], CultureInfo.InvariantCulture));
			}
			if(fs[index].FieldType.Equals(typeof(Vector3))){
				Vector3 v = new Vector3(float.Parse(datas[c++], CultureInfo.InvariantCulture),float.Parse(datas[c++], CultureInfo.InvariantCulture),float.Parse(datas[c++], CultureInfo.InvariantCulture));
				fs[index].SetValue(obj,v);
			}
			if(fs[index].FieldType.Equals(typeof(string))){
				fs[index].SetValue(obj, datas[c++]);
			}
			if(fs[index].FieldType.Equals(typeof(int[]))){
				// An array's length is read from the field just before it, which must be an int:
				// for effCount then effs, the text 2,10001,10002 yields effs of two entries. Too
				// few values throw; extra ones are ignored.
				int length = (int)fs[index-1].GetValue(obj);
				int[] arr = new int[length];
				for(int jj=0;jj<length;jj++){
					arr[jj] = int.Parse(datas[c++]);
				}
				fs[index].SetValue(obj,arr);
			}
			if(fs[index].FieldType.Equals(typeof(float[]))){
				int length = (int)fs[index-1].GetValue(obj);
				float[] arr = new float[length];
				for(int jj=0;jj<length;jj++){
					arr[jj] = float.Parse(datas[c++], CultureInfo.InvariantCulture);
				}
				fs[index].SetValue(obj,arr);
			}
			if(fs[index].FieldType.Equals(typeof(string[]))){
				int length = (int)fs[index-1].GetValue(obj);
				string[] arr = new string[length];
				for(int jj=0;jj<length;jj++){
					arr[jj] = datas[c++];
				}
				fs[index].SetValue(obj,arr);
			}
			
		}
		return obj;
	}
	
	
	/**
		静态构造
		id		主键
		lvlel skills 表 属性
		load ture :SkillLecte.instance.loadAB 加载 ; SkillLecte.instance.getAB 取
	*/
	public static void initSkillAB(int id,int level,bool load){
		// Takes the first row for skillNo and level, so an empty result throws; the built instance
		// is not kept.
		com.seltavio.bus.hero.HeroSkillConfig config = UIManager.findConfigDao<com.seltavio.bus.hero.HeroSkillConfigDao>().query("skillNo = "+id + " and level = "+level)[0];
		//通过skillType(全类名)反射生成该Skill
		Skill skill = (Skill)config.GetType().Assembly.CreateInstance(config.skillType);
		skill.config = config;
		skill.initAB(load);
	}
	
	//传id 根据id 创建Skill 对象
	public static Skill createSkill(int id,int level,bool isMajor,Hero owner,Hero target = null){
		com.seltavio.bus.hero.HeroSkillConfig config = UIManager.findConfigDao<com.seltavio.bus.hero.HeroSkillConfigDao>().query("skillNo = "+id + " and level = "+level)[0];
		//通过skillType(全类名)反射生成该Skill
		System.Type type = owner.GetType().Assembly.GetType( config.skillType);
		GameObject obj = new GameObject("skillObj");
		// The object is returned still inactive, so the component gets no Update until a caller
		// activates it.
		obj.SetActive(false);
		obj.AddComponent(type);
		Skill skill =(Skill)obj.GetComponent(type);
		skill.config = config;
		skill.owner = owner;
		if(target!=null){
			skill.target = target;
		}
		skill.isMajor = isMajor;
		return skill;
	}
	

	public virtual float pauseOtherTime(){
		return 1f;
	}
	
	public virtual void  exec(){
		
	}
	
	public virtual void initArg () {
		
	}
	
	public virtual void initAB (bool load) {
		
	}
	
	/// <summary>
	/// Fires the callback only if it is still owed and no scallBack was given.
	/// </summary>
	public virtual void  skilldestory(){
		if(!isCallBack){
			if(scallBack==null){
				doCallBack();
			}
		}
		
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
		owner.nowSkill = null;
		owner.doAi(0f);
	}
	
	void OnDestroy(){
		TestCreate.instance.skills.Remove(this);
	}
}
