/*
 * Frame-counted timers that stop while isPause is set. Subclasses call behaviour from Update; each
 * InvokeInfo either runs a delegate or destroys a GameObject when its time runs out, and back is
 * called on every unpaused frame where the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvokeInfo {
	public func f;
	public string funcName;
	public float leaveTime;
	public GameObject destroy;
	/// <summary>
	/// A set destroy target wins; f is not called then.
	/// </summary>
	public void doFunc(){
		if(destroy!=null){
			Object.Destroy(destroy);
		}
		else{
			f();
		}
	}
}
public class PauseBehaviour : MonoBehaviour
{
	public SkillCallBack back;		//技能结束的回调
	public bool isPause = false;
	public List<InvokeInfo> invokes =  new List<InvokeInfo>();
	/// <summary>
	/// Scratch list for the cancel methods, emptied after each use.
	/// </summary>
	public List<InvokeInfo> removes =  new List<InvokeInfo>();
	public void behaviour(){
		if(isPause){
			return;
		}
		// This frame's own list: a cancel that an action makes clears only the field.
		List<InvokeInfo> removes = new List<InvokeInfo>();
		for(int i=0;i<invokes.Count;i++){
			InvokeInfo info = invokes[i];
			info.leaveTime -= Time.deltaTime;
			if(info.leaveTime <= 0){
				removes.Add(info);
			}
		}
		// Actions run after the scan. Actions added while they run start counting next frame, and
		// one that an earlier action cancelled does not run.
		for(int i=0;i<removes.Count;i++){
			InvokeInfo info = removes[i];
			if(!invokes.Contains(info)){
				continue;
			}
			info.doFunc();
			invokes.Remove(info);
		}
		removes.Clear();
		if(invokes.Count==0){
			if(back!=null){
				back();
			}
		}
	}

	/// <summary>
	/// Times are seconds of unpaused frames; funcName is the key the cancel methods and waitResume
	/// match on.
	/// </summary>
	public void addPauseInvoke(func func,string funcName,float time){
		InvokeInfo info = new InvokeInfo();
		info.f=func;
		info.funcName=funcName;
		info.leaveTime=time;
		invokes.Add(info);
	}

	public void addPauseInvoke(GameObject destroy,float time){
		InvokeInfo info = new InvokeInfo();
		info.destroy = destroy;
		info.leaveTime=time;
		invokes.Add(info);
	}

	/// <summary>
	/// destroy must not be null, since Equals is called on it.
	/// </summary>
	public void cancelPauseInvokeG(GameObject destroy){
		for(int i=0;i<invokes.Count;i++){
			InvokeInfo info = invokes[i];
			if(destroy.Equals(info.destroy)){
				removes.Add(info);
			}
		}
		for(int i=0;i<removes.Count;i++){
			invokes.Remove(removes[i]);
		}
		removes.Clear();
	}


	/// <summary>
	/// null cancels everything except resumeOther timers; a name cancels only timers with that
	/// name.
	/// </summary>
	public void cancelPauseInvoke(string funcName){
		for(int i=0;i<invokes.Count;i++){
			InvokeInfo info = invokes[i];
			if(funcName==null ){
				if(!"resumeOther".Equals(info.funcName)){
					removes.Add(info);
				}
			}
			else if(funcName!=null && funcName.Equals(info.funcName)){
				removes.Add(info);
			}
		}
		for(int i=0;i<removes.Count;i++){
			invokes.Remove(removes[i]);
		}
		removes.Clear();
	}

	public bool waitResume(){
		for(int i=0;i<invokes.Count;i++){
			InvokeInfo info = invokes[i];
			if("resumeOther".Equals(info.funcName)){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Unlike cancelPauseInvoke, null here also clears resumeOther timers.
	/// </summary>
	public void cancelPauseInvokeALL(string funcName){
		if(funcName==null ){
			invokes.Clear();
		}else{
			for(int i=0;i<invokes.Count;i++){
				InvokeInfo info = invokes[i];
				if(funcName.Equals(info.funcName)){
					removes.Add(info);
				}
			}
			for(int i=0;i<removes.Count;i++){
				invokes.Remove(removes[i]);
			}
		}

		removes.Clear();
	}
}
