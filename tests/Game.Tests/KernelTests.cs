/*
 * Checks the shared layer that the game pages rely on. It covers the framed binary message format
 * and the buffer that reassembles frames, CQL filter strings tested against objects, CSV config
 * tables read from Application.persistentDataPath, PauseBehaviour timers, and NavTest steering.
 * Tests that change shared state restore it afterwards, using finally for the culture and data
 * path and clearing the NetManager.inRecvMsg queue under its lock. PauseBehaviour and NavTest are
 * stepped by hand with a fixed deltaTime or Engine.Frame, so the timing is exact.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using com.seltavio.bus.user;
using com.seltavio.kernel;
using UnityEngine;
using Xunit;

/// <summary>The rules under every job: the wire format, CQL, table loading, pausable timers; and NavTest.</summary>
public class KernelTests
{
    [Fact]
    public void MessageRoundTripKeepsTheReplyFieldsTheClientReads()
    {
        // The message array is command, a long, a user string, command again, reply tick and an
        // int, followed by the payload. The payload tests each array type, a null and a bool.
        Message m = Message.newMsg(new object[] { MsgCmd.GET_HERO_LIST_CMD, 5L, "bob", MsgCmd.GET_HERO_LIST_CMD, 7L, 0,
            new[] { 1, 2 }, new[] { 3, 4 }, new[] { 9L, 10L }, new[] { "{}", "x" }, null, true });
        byte[] bytes = Message.msg2Bytes(m);
        // Each frame starts with its own total length as a 4-byte int.
        Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 0));
        Message back = Message.byte2Msg(bytes);
        Assert.Equal(MsgCmd.GET_HERO_LIST_CMD, back.MsgId);
        Assert.Equal(7L, back.replyTimeTick);
        // Array payloads come back as typed arrays, so casting them to long[] and string[] works.
        Assert.Equal(new[] { 9L, 10L }, (long[])back.data[8]);
        Assert.Equal(new[] { "{}", "x" }, (string[])back.data[9]);
        Assert.Null(back.data[10]);
        Assert.True((bool)back.data[11]);
        // A length prefix of 200 on a 5-byte buffer makes decoding fail with
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => Message.byte2Msg(new byte[] { 200, 0, 0, 0, 1 }));
        byte[] other = Message.msg2Bytes(Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, 1L, "u", 0, 0L, 0, new List<int> { 1 } }));
        // Encoding takes a List<int>, but decoding rejects it with SerializationException. The
        // test pins this behaviour.
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Message.byte2Msg(other));
    }

    [Fact]
    public void RecvBufferSplitsTwoFramesThatArriveInPieces()
    {
        Message a = Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, 1L, "u", 777001, 1L, 0, 5, 6L });
        Message b = Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, 2L, "u", 777002, 2L, 0, 8, 9L });
        List<byte> all = new List<byte>(Message.msg2Bytes(a));
        all.AddRange(Message.msg2Bytes(b));
        // inRecvMsg is a shared static queue, so it is cleared under its lock before and after,
        // leaving only this test's two messages.
        lock (NetManager.inRecvMsg) NetManager.inRecvMsg.Clear();
        RecvBuffer buf = new RecvBuffer();
        byte[] bytes = all.ToArray();
        // The frames arrive in 7-byte pieces, so headers and bodies get split across calls and
        // both frames have to be rebuilt.
        for (int i = 0; i < bytes.Length; i += 7) buf.addData(bytes, i, Math.Min(7, bytes.Length - i));
        Assert.Equal(2, NetManager.inRecvMsg.Count);
        Assert.Equal(5, (int)NetManager.inRecvMsg[0].data[6]);
        Assert.Equal(9L, (long)NetManager.inRecvMsg[1].data[7]);
        // Once both frames are taken out, the buffer's offset goes back to 0 and no bytes are left
        // over.
        Assert.Equal(0, buf.offset);
        lock (NetManager.inRecvMsg) NetManager.inRecvMsg.Clear();
        // A frame claiming a length of 2, which is shorter than its own 4-byte prefix, throws the
        // base Exception type.
        Assert.Throws<Exception>(() => new RecvBuffer().addData(new byte[] { 2, 0, 0, 0 }, 0, 4));
    }

    /// <summary>
    /// Public fields, because CQL looks up each field by the name written in the query.
    /// </summary>
    public class Row { public int level; public string name; public float rate; }

    [Fact]
    public void CqlHandlesAndOrParenthesesEachOperatorAndStrings()
    {
        Row r = new Row { level = 5, name = "abc", rate = 1.5f };
        Assert.True(CQLParse.parse("level = 5 and name = abc", r));
        Assert.False(CQLParse.parse("level = 5 and name != abc", r));
        Assert.True(CQLParse.parse("level > 9 or level < 6", r));
        Assert.True(CQLParse.parse("level >= 5 and level <= 5 and level != 4", r));
        Assert.False(CQLParse.parse("level > 5 or level < 5", r));
        Assert.True(CQLParse.parse("(level = 1 or level = 5) and (rate > 1 and rate < 2)", r));
        Assert.False(CQLParse.parse("(level = 1 or level = 2) and rate > 1", r));
        // Field names are matched without regard to case.
        Assert.True(CQLParse.parse("LEVEL = 5", r));
        Row unnamed = new Row { level = 5 };
        // A null string field is equal to nothing, so = fails and != passes.
        Assert.False(CQLParse.parse("name = abc", unnamed));
        Assert.True(CQLParse.parse("name != abc", unnamed));
        CultureInfo old = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        // With a culture that uses a comma as the decimal mark, "1.4" must still parse as one
        // point four. The original culture is restored in finally.
        CultureInfo.CurrentCulture = comma;
        try
        {
            Assert.True(CQLParse.parse("rate > 1.4 and rate < 1.6", r));
        }
        finally { CultureInfo.CurrentCulture = old; }
    }

    [Fact]
    public void DaoLoadsCsvFromThePersistentFolder()
    {
        // A new folder named by a GUID keeps parallel or repeated runs apart.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/YDATA/assets/configs");
        File.WriteAllText(dir + "/YDATA/assets/configs/StringTable.csv",
            "name,value\r\nhello,\"a, \"\"b\"\"\"\r\nbad\nextra,a,b\nplain,text\n");
        File.WriteAllText(dir + "/YDATA/assets/configs/Sign.csv", "month,day,itemNo,num,vip,numPer\n3,1,201,5,0,1.5\n4,1,202,6,0,2\n");
        string old = Application.persistentDataPath;
        Application.persistentDataPath = dir;
        try
        {
            StringTableConfigDao dao = new StringTableConfigDao();
            // Only hello and plain load: the header is not a row, and rows with the wrong field
            // count are dropped.
            Assert.Equal(2, dao.getConfigs().Count);
            // The comma inside quotes stays in the field, and "" becomes a single quote.
            Assert.Equal("a, \"b\"", dao.findByName("hello").value);
            Assert.Equal("text", dao.findByName("plain").value);
            Assert.Null(dao.findByName("bad"));
            Assert.Null(dao.findByName("name"));
            Assert.Null(dao.findByName("extra"));
            // Sign rows load the same way, and the query month = 4 matches exactly one row.
            Assert.Equal(202, Assert.Single(new com.seltavio.bus.sign.SignConfigDao().query("month = 4")).itemNo);
        }
        finally { Application.persistentDataPath = old; }
    }

    [Fact]
    public void PauseBehaviourTimersStandStillWhilePaused()
    {
        GameObject go = new GameObject("timer");
        PauseBehaviour p = go.AddComponent<PauseBehaviour>();
        int fired = 0;
        p.addPauseInvoke(() => fired++, "f", 1f);
        // Each behaviour() call adds deltaTime only while not paused. 0.6 before the pause and 0.6
        // after make 1.2, which passes the 1-second timer, so it fires once and is removed.
        Time.deltaTime = 0.6f;
        p.behaviour();
        p.isPause = true;
        p.behaviour();
        p.behaviour();
        Assert.Equal(0, fired);
        p.isPause = false;
        p.behaviour();
        Assert.Equal(1, fired);
        Assert.Empty(p.invokes);
        // One step of 0.6 runs timers a and b. Timer a cancels "later" from inside its callback,
        // so fired only rises from 1 to 2, and no timers are left.
        p.addPauseInvoke(() => p.cancelPauseInvoke("later"), "a", 0.5f);
        p.addPauseInvoke(() => fired++, "b", 0.5f);
        p.addPauseInvoke(() => fired += 10, "later", 5f);
        p.behaviour();
        Assert.Equal(2, fired);
        Assert.Empty(p.invokes);
        UnityEngine.Object.Destroy(go);
    }

    [Fact]
    public void NavTestTurnsAndMovesTowardItsTarget()
    {
        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(6, -2, 3);
        GameObject go = new GameObject("nav");
        NavTest nav = go.AddComponent<NavTest>();
        nav.target = target;
        // 600 frames at 1/30 second each is 20 seconds of simulated time.
        for (int i = 0; i < 30 * 20; i++) Engine.Frame(1f / 30);
        Vector3 p = go.transform.position;
        Assert.True(Vector3.Distance(p, target.transform.position) < 0.5f, p.ToString());
        // The target's y is −2, so moving below −1.5 shows the movement is not limited to a flat
        // plane.
        Assert.True(p.y < -1.5f, p.ToString());
        UnityEngine.Object.Destroy(go);
        UnityEngine.Object.Destroy(target);
        // A zero-length frame lets the Destroy calls take effect before the next test.
        Engine.Frame(0);
    }
}
