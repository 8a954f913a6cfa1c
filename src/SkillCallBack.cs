/*
 * Callback delegate with no arguments and no return value.
 */
using com.seltavio.kernel;
public delegate void SkillCallBack();
