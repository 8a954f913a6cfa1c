/*
 * Callback delegate that receives a batch of kernel Messages as one list.
 */
using System.Collections.Generic;
using com.seltavio.kernel;

public delegate void MsgCallBack(List<com.seltavio.kernel.Message> msgs);
