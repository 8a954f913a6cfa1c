/*
 * Callback delegate that takes a single kernel Message, where MsgCallBack takes a list.
 */
using com.seltavio.kernel;

public delegate void ConstMsgCallBack(Message msg);
