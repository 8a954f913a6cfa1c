/*
 * Keeps one TCP connection alive with two background threads and hands messages between them
 * through shared lists. Callers queue outgoing messages with sendMsg (UI mask, awaited replies,
 * one callback) or sendMsgBackGroud. The send thread serialises them and moves each to
 * beConfrimMsg until a reply with matching replyId and replyTimeTick arrives. The receive thread
 * feeds bytes into RecvBuffer, which cuts length-prefixed frames, clears confirmed entries and
 * appends every message to inRecvMsg for dealMsgs. After a reconnect the send thread resends a
 * login and every unconfirmed message; the lists are locked on themselves and three
 * AutoResetEvents pace the threads.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Collections;

public class NetManager
{
    
    /// <summary>
    /// Set by init. Both UI touches check it for null, so without init the network still runs but
    /// no mask or tili refresh is shown.
    /// </summary>
    public static UIManager uiManager;
    //网络通信线程--------------------------------------//
    public const int SOCKET_TIME_OUT = int.MaxValue;
    /// <summary>
    /// Compared with Utils.subMillis of elapsed ticks, and the shortfall goes straight to
    /// Thread.Sleep, so it works as a minimum gap in milliseconds between reconnect attempts.
    /// </summary>
    public const int RECONNECT_MIN_WAIT_TIME = 888;
    public static Thread sendThread = null;
    public static Thread recvThread = null;
    /// <summary>
    /// DateTime ticks of the last reconnect; starting at 0 makes the first elapsed time huge, so
    /// the first connect never sleeps.
    /// </summary>
    public static long lastReConnectTime = 0;
    public static string serverIp = "203.0.113.10";
    public static int serverPort = 8888;
    /// <summary>
    /// At 0 the send thread takes the connect path (wait, login, resend); it sets 1 once that path
    /// starts, and either thread puts it back to 0 after an error.
    /// </summary>
    public static volatile int netstat = 0;//0-未连接 1-正在连接
    public static volatile int serverId;
    /// <summary>
    /// Only the receive thread creates it, and only when null; both threads close and null it on
    /// failure, which makes the receive thread reconnect on its next pass.
    /// </summary>
    public static volatile Socket socket;
    
    
    /// <summary>
    /// Maps a MsgId to a ConstMsgCallBack for server-pushed messages that dealMsgs handles whether
    /// or not anything is awaiting them.
    /// </summary>
    public static Hashtable constMsgHandlers = null;
    
    //所有需要接收返回值的消息
    public static List<com.seltavio.kernel.Message> beConfrimMsg = new List<com.seltavio.kernel.Message>();
    //所有需要发送的消息
    public static List<com.seltavio.kernel.Message> beSendMsg = new List<com.seltavio.kernel.Message>();
    //所有接收到的消息
    public static List<com.seltavio.kernel.Message> inRecvMsg = new List<com.seltavio.kernel.Message>();
    //发送消息锁
    public static AutoResetEvent sendEvent = new AutoResetEvent(false);
    //连接锁
    public static AutoResetEvent connectEvent = new AutoResetEvent(false);
    //发送完毕
    public static AutoResetEvent sendOver = new AutoResetEvent(false);
    //同步消息锁
    public static List<com.seltavio.kernel.Message> waitForMsgs = new List<com.seltavio.kernel.Message>();

    private NetManager()
    {
    }

    /// <summary>
    /// The handler table is built only on the first call; later calls just replace uiManager.
    /// </summary>
    public static void init(UIManager uiManager)
    {
        NetManager.uiManager = uiManager;
        if (constMsgHandlers == null)
        {
            constMsgHandlers = new Hashtable();
            constMsgHandlers[MsgCmd.REFRESH_TILI_CMD] = new ConstMsgCallBack(RefreshTiliCallBack);
        }
    }
    /// <summary>
    /// Runs on whatever thread calls dealMsgs, while it holds the inRecvMsg lock. The casts need
    /// data[6] boxed as int and data[7] as long, or they throw InvalidCastException.
    /// </summary>
    public static void RefreshTiliCallBack(com.seltavio.kernel.Message msg)
    {
        int tili = (int)msg.data[6];
        long tiliTime = (long)msg.data[7];
        PlayManager.instance.tili = tili;
        PlayManager.instance.tiliTime = tiliTime;
        if(uiManager!=null){
            TopMenu menu = uiManager.findPages<TopMenu>();
            menu.setTili();
        }
    }
    /// <summary>
    /// Each thread is created once and never exits its loop; IsBackground lets the process end
    /// without stopping them.
    /// </summary>
    public static void startWork()
    {
        //开启发送线程
        if (sendThread == null)
        {
            sendThread = new Thread(msgSend);
			sendThread.IsBackground = true;
            sendThread.Start();
        }
        //开启接收线程
        if (recvThread == null)
        {
            recvThread = new Thread(msgRecv);
			recvThread.IsBackground = true;
            recvThread.Start();
        }
    }

    /// <summary>
    /// A single slot: every sendMsg overwrites it, and dealMsgs calls it once all replies to the
    /// current waitForMsgs have arrived.
    /// </summary>
    public static MsgCallBack msgCallBack = null;
    /// <summary>
    /// Rejects an empty list, and any batch of more than one that contains a login message, so a
    /// login must always be sent on its own.
    /// </summary>
    public static void sendMsg(List<com.seltavio.kernel.Message> msgs, MsgCallBack callBack)
    {
        if (msgs.Count == 0)
        {
            throw new System.Exception("no msg");
        }
        if (msgs.Count > 1)
        {
            for (int i = 0; i < msgs.Count; i++)
            {
                com.seltavio.kernel.Message msg = msgs[i];
                if (msg.MsgId == MsgCmd.USER_LOGIN_CMD)
                {
                    throw new System.Exception("err!");
                }
            }
        }
        if (uiManager != null)
        {
            ConnectMask mask = uiManager.findPages<ConnectMask>();
            mask.show(PlayManager.instance.getStringValue("sending_msg"));
        }

        NetManager.msgCallBack = callBack;
        // Clearing drops any earlier unanswered batch, so only the latest call's callback can
        // fire; late replies to the old batch are later discarded by dealMsgs.
        waitForMsgs.Clear();
        waitForMsgs.AddRange(msgs);
        lock (beSendMsg)
        {
            beSendMsg.AddRange(msgs);
        }
        // The AutoResetEvent stays signalled until consumed, so a Set made while the send thread
        // is busy is not lost.
        sendEvent.Set();
    }
    /// <summary>
    /// Messages still go through beConfrimMsg and get resent until confirmed, but no mask, wait or
    /// callback is set up; their replies reach inRecvMsg and are handled by constMsgHandlers or
    /// discarded.
    /// </summary>
    public static void sendMsgBackGroud(List<com.seltavio.kernel.Message> msgs)
    {
        lock (beSendMsg)
        {
            beSendMsg.AddRange(msgs);
        }
        sendEvent.Set();
    }
    /// <summary>
    /// E.g. waitForMsgs holds A(id 5, tick 100) and B(id 7, tick 200) and only the reply to A has
    /// arrived: 1 ≠ 2, so nothing fires and A's reply stays queued because it still matches the
    /// wait. Once B's reply arrives, both are removed and the callback gets both.
    /// </summary>
    public static void dealMsgs()
    {
        List<com.seltavio.kernel.Message> recvedMsgs = new List<com.seltavio.kernel.Message>();
        lock (inRecvMsg)
        {
            for (int i = 0; i < inRecvMsg.Count; i++)
            {
                com.seltavio.kernel.Message recvMsg = inRecvMsg[i];
                for (int j = 0; j < waitForMsgs.Count; j++)
                {
                    com.seltavio.kernel.Message waitForMsg = waitForMsgs[j];
                    if (recvMsg.replyId == waitForMsg.MsgId && recvMsg.replyTimeTick==waitForMsg.TimeTick)
                    {
                        recvedMsgs.Add(recvMsg);
                        break;
                    }
                }
            }
        }

        //是否接收到了需要的回复信息
        if (waitForMsgs.Count != 0 && recvedMsgs.Count == waitForMsgs.Count)
        {
            waitForMsgs.Clear();
            lock (inRecvMsg)
            {
                for (int i = 0; i < recvedMsgs.Count; i++)
                {
                    inRecvMsg.Remove(recvedMsgs[i]);
                }
            }
            // Called outside any lock, on the caller's thread.
            msgCallBack(recvedMsgs);
        }
        if (constMsgHandlers != null)
        {
            lock (inRecvMsg)
            {
                List<com.seltavio.kernel.Message> removeMsgs = new List<com.seltavio.kernel.Message>();
                for (int i = 0; i < inRecvMsg.Count; i++)
                {
                    com.seltavio.kernel.Message recvMsg = inRecvMsg[i];
                    // A Hashtable indexer returns null for a missing key, so unregistered ids get
                    // no handler.
                    ConstMsgCallBack handler = (ConstMsgCallBack)constMsgHandlers[recvMsg.MsgId];
                    if (handler != null)
                    {
                        handler(recvMsg);
                        removeMsgs.Add(recvMsg);
                    }
                    //超时重发消息的回调
                    if (recvMsg.MsgId == MsgCmd.USER_LOGIN_CMD && recvMsg.replyId == 1)
                    {
                        removeMsgs.Add(recvMsg);
                    }
                    //没有处理者也不在等待中的回复
                    else if (handler == null && !waitForMsgs.Exists(w => recvMsg.replyId == w.MsgId && recvMsg.replyTimeTick == w.TimeTick))
                    {
                        removeMsgs.Add(recvMsg);
                    }
                }
                for (int i = 0; i < removeMsgs.Count; i++)
                {
                    inRecvMsg.Remove(removeMsgs[i]);
                }
            }
        }
    }

    /// <summary>
    /// Only 8 bytes per Receive call; RecvBuffer accumulates the pieces into whole frames.
    /// </summary>
    public static byte[] recvBytes = new byte[8];
    /// <summary>
    /// Touched only by the receive thread and replaced on every new connection.
    /// </summary>
    public static RecvBuffer recvBuffer = new RecvBuffer();



    /// <summary>
    /// Connects lazily, then reads forever. Any failure, including a bad frame length thrown from
    /// RecvBuffer, closes and nulls the socket and resets netstat, so the next pass reconnects.
    /// </summary>
    public static void msgRecv(object obj)
    {
        while (true)
        {
            try
            {
                if (socket == null)
                {
                    // IPAddress.Parse accepts only a literal address; a host name throws
                    // FormatException, which the catch below logs before retrying.
                    IPEndPoint ip = new IPEndPoint(IPAddress.Parse(serverIp), serverPort);
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					//设置接收延时
					socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout, SOCKET_TIME_OUT);
					//设置发送延时
					socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendTimeout, SOCKET_TIME_OUT);
                    //新连接不带上次断开时的半包
                    recvBuffer = new RecvBuffer();
                    socket.Connect(ip);
                    // connectEvent releases the send thread waiting to reconnect; sendOver
                    // releases a send thread still waiting for confirmations from the dead
                    // connection, so it loops round and resends them.
                    connectEvent.Set();
                    sendOver.Set();
                }
                int recvLen = socket.Receive(recvBytes, recvBytes.Length, 0);
                // Receive returns 0 when the peer closes the connection, which is treated as an
                // error to force a reconnect.
                if (recvLen <= 0)
                {
                    throw new System.Exception("recv err!");
                }
                recvBuffer.addData(recvBytes, 0, recvLen);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                try
                {
                    // The close sits in its own try, so a failing or null socket is only logged
                    // and the finally still resets the state.
                    socket.Close();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
                finally
                {
                    socket = null;
                    netstat = 0;
                }
            }
        }
    }
    /// <summary>
    /// Built fresh with the current ticks on each reconnect. It is sent but never added to
    /// beConfrimMsg, so it is neither awaited nor resent.
    /// </summary>
    public static com.seltavio.kernel.Message getReLoginMsg()
    {
        return new com.seltavio.kernel.Message()
        {
            data = new object[7] { MsgCmd.USER_LOGIN_CMD, 
                DateTime.Now.Ticks, 
                PlayManager.instance.userId,
                1,//seq
                0L,//返回 给服务器查问题用的，不用去管
                0,//出现问题的消息id ， 给服务器查问题用的，不用去管
                PlayManager.instance.password}
        };
    }
    /// <summary>
    /// Concatenates, e.g. 3 bytes + 5 bytes gives a new 8-byte array; with bytes null it returns
    /// addBytes itself, not a copy.
    /// </summary>
    public static byte[] getSendBytes(byte[] bytes, byte[] addBytes)
    {
        if (bytes == null)
        {
            return addBytes;
        }
        int length= bytes.Length + addBytes.Length;
        byte[] dataBytes = new byte[length];
        Array.Copy(bytes, 0, dataBytes, 0, bytes.Length);
        Array.Copy(addBytes, 0, dataBytes, bytes.Length, addBytes.Length);
        return dataBytes;
    }
    /// <summary>
    /// Batches everything pending into one write: the optional login first, then unconfirmed
    /// messages on reconnect, then newly queued ones. The inner loop repeats until beConfrimMsg is
    /// empty.
    /// </summary>
    public static void msgSend(object obj)
    {
        while (true)
        {
            try
            {
                //发送线程锁等待
                if (beSendMsg.Count == 0 && beConfrimMsg.Count == 0)
                {
                    // Blocks only when nothing is pending; a Set made while the loop was busy is
                    // remembered, so it returns at once.
                    sendEvent.WaitOne();
                }
                while (true)
                {
                    byte[] bytes = null;
                    try
                    {
                        if (netstat == 0)
                        {
                            // Waits for the receive thread to finish connecting.
                            connectEvent.WaitOne();
                            netstat = 1;
                            com.seltavio.kernel.Message loginMsg;
                            long nowTick = DateTime.Now.Ticks;
                            long lastTime = nowTick - NetManager.lastReConnectTime;
                            long lastSub = com.seltavio.kernel.Utils.subMillis(lastTime);
                            if (lastSub < NetManager.RECONNECT_MIN_WAIT_TIME)
                            {
                                // E.g. last reconnect 300 ms ago: sleeps 888 - 300 = 588 ms.
                                int waitTime = (int)(NetManager.RECONNECT_MIN_WAIT_TIME - lastSub);
                                Thread.Sleep(waitTime);
                            }
                            NetManager.lastReConnectTime = DateTime.Now.Ticks;
                            // Putting the login bytes first means the server gets the login before
                            // any resent message on the new connection.
                            if (PlayManager.instance.password != null)//auto login
                            {
                                loginMsg = getReLoginMsg();
                                byte[] loginBytes = com.seltavio.kernel.Message.msg2Bytes(loginMsg);
                                bytes = getSendBytes(bytes, loginBytes);
                            }


                            // Entries stay in beConfrimMsg after being sent, so they are resent on
                            // every reconnect until handlerMsg removes them.
                            lock (NetManager.beConfrimMsg)
                            {
                                for (int i = 0; i < NetManager.beConfrimMsg.Count; i++)
                                {
                                    com.seltavio.kernel.Message sendMsg = NetManager.beConfrimMsg[i];
                                    byte[] msgBytes = com.seltavio.kernel.Message.msg2Bytes(sendMsg);
                                    bytes = getSendBytes(bytes, msgBytes);
                                }

                            }
                        }
                        lock (beSendMsg)
                        {
                            // Each message moves to beConfrimMsg before the write, so even a
                            // failed write leaves it there to be resent.
                            while (beSendMsg.Count != 0)
                            {
                                com.seltavio.kernel.Message sendMsg = beSendMsg[0];
                                byte[] msgBytes = com.seltavio.kernel.Message.msg2Bytes(sendMsg);
                                bytes = getSendBytes(bytes, msgBytes);
                                lock (beConfrimMsg)
                                {
                                    beConfrimMsg.Add(sendMsg);
                                }
                                beSendMsg.Remove(sendMsg);
                            }
                        }
                        if(bytes !=null){
                           sendBytes(bytes);
                        }
                        
                        if (beConfrimMsg.Count > 0)
                        {
                            // The Set made at connect time can let this return at once; the loop
                            // then finds nothing new, sends nothing and waits again until
                            // handlerMsg signals that the last confirmation arrived.
                            sendOver.WaitOne();
                        }

                        lock (beConfrimMsg)
                        {
                            // While confirmations are still outstanding, the loop repeats and also
                            // sends anything queued in the meantime.
                            if (beConfrimMsg.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Closing here also makes the receive thread's Receive fail, so it
                        // reconnects; with netstat 0 the next pass waits for that connection and
                        // resends.
                        Debug.Log(e.Message);
                        try
                        {
                            socket.Close();
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex.Message);
                        }
                        finally
                        {
                            socket = null;
                            netstat = 0;
                        }
                    }
                }
            }
            catch (Exception e) { 
                // Catches failures outside the inner loop's try, such as the wait above, with the
                // same reset.
                Debug.Log(e.Message);
                try
                {
                    socket.Close();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
                finally
                {
                    socket = null;
                    netstat = 0;
                }
            }
        }
    }

    /// <summary>
    /// Send may write only part of the buffer: e.g. 100 bytes with a first Send of 60 makes the
    /// next call send 40 from offset 60. A non-positive return throws.
    /// </summary>
    public static void sendBytes(byte[] sendBytes)
    {
        int sendLen = 0;
        while (sendLen != sendBytes.Length)
        {
            int curSendLen = socket.Send(sendBytes, sendLen, sendBytes.Length - sendLen, 0);
            if (curSendLen <= 0)
                throw new Exception("sendBytes err!");
            sendLen += curSendLen;
        }
    }
}
//大数据包处理，为空间换时间
public class RecvBuffer
{
    /// <summary>
    /// Holds received bytes starting at the current frame: offset is the count filled, size caches
    /// buffer.Length, and msgLength is the front frame's length, or 0 while its header is still
    /// unread.
    /// </summary>
    public byte[] buffer;
    public int offset;
    public int size;
    public int msgLength;
    /// <summary>
    /// Grows only when free space is too small. E.g. first call with 8 bytes: size 0 - offset 0
    /// &lt; 8, so it allocates 8 + 1024 + 0 = 1032 bytes and copies nothing old.
    /// </summary>
    public void addData(byte[] bytes, int bytesOffSet, int bytesLength)
    {
        if (size - offset < bytesLength)
        {
            byte[] newBytes = new byte[bytesLength + 1024 + offset];
            if (buffer != null)
            {
                Array.Copy(buffer, 0, newBytes, 0, offset);
            }
            buffer = newBytes;
        }
        Array.Copy(bytes, bytesOffSet, buffer, offset, bytesLength);
        offset += bytesLength;
        size = buffer.Length;
        msgCheck();
    }

    public void msgCheck()
    {
        // The 4-byte prefix, in platform byte order, counts itself, since it is compared with
        // offset from the start of the buffer; anything under 4 resets the buffer and throws to
        // msgRecv.
        if (msgLength == 0 && offset >= 4)
        {
            msgLength = BitConverter.ToInt32(buffer, 0);
            if (msgLength < 4)
            {
                offset = 0;
                msgLength = 0;
                throw new Exception("msg length err!");
            }
        }
        if (msgLength != 0 && offset >= msgLength)
        {
            // byte2Msg is given the whole buffer, with the frame starting at index 0.
            com.seltavio.kernel.Message msg = com.seltavio.kernel.Message.byte2Msg(buffer);
            int subOffSet = offset - msgLength;
            // After a large frame the buffer shrinks back to 8192 bytes when the remainder fits.
            // E.g. size 20000, msgLength 15000, offset 15050: the 50 leftover bytes go into a new
            // 8192-byte array. Otherwise the leftovers are shifted down in place.
            if (size > 8192 && subOffSet < 8192 - 104)
            {
                byte[] newBytes = new byte[8192];
                Array.Copy(buffer, msgLength, newBytes, 0, subOffSet);
                buffer = newBytes;
            }
            else
            {
                for (int i = msgLength; i < offset; i++)
                {
                    buffer[i - msgLength] = buffer[i];
                }
            }
            size = buffer.Length;
            offset = subOffSet;
            msgLength = 0;
            // The buffer state is updated first, so the recursive msgCheck then cuts any further
            // complete frames already held.
            handlerMsg(msg);
            msgCheck();
        }

    }

    /// <summary>
    /// Runs on the receive thread. Removes the first unconfirmed message whose MsgId and TimeTick
    /// match the reply, and sets sendOver when that empties the list. Every message, matched or
    /// not, goes to inRecvMsg for dealMsgs.
    /// </summary>
    public void handlerMsg(com.seltavio.kernel.Message msg)
    {
        lock (NetManager.beConfrimMsg)
        {
            com.seltavio.kernel.Message removeMsg = null;
            bool removeConfirmMsg = false;
            for (int i = 0; i < NetManager.beConfrimMsg.Count; i++)
            {
                removeMsg = NetManager.beConfrimMsg[i];
                if (removeMsg.MsgId == msg.replyId && removeMsg.TimeTick == msg.replyTimeTick)
                {
                    removeConfirmMsg = true;
                    break;
                }
            }
            if (removeConfirmMsg)
            {
                NetManager.beConfrimMsg.Remove(removeMsg);
                if (NetManager.beConfrimMsg.Count == 0)
                {

                    NetManager.sendOver.Set();
                }
            }
        }
        lock (NetManager.inRecvMsg)
        {
            NetManager.inRecvMsg.Add(msg);
        }
    }
}
