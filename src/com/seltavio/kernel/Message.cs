/*
 * A network message whose payload is a positional object array, together with its binary framing.
 * The fixed slots are 0 command id (int), 1 send time in ticks (long), 2 user id (string), 3 reply
 * id (int), 4 reply time (long) and 5 error code (int). msg2Bytes serializes with BinaryFormatter
 * and puts a 4-byte length in front; byte2Msg checks that length and deserializes through
 * MsgBinder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace com.seltavio.kernel {
    [Serializable]
    public class Message {

        public object[] data;

        public Message()
        {
            
        }

        public int MsgId {
            get {
                // These getters unbox with a direct cast, so each slot must hold exactly the boxed
                // type named; an int in a long slot throws InvalidCastException.
                return (int)data[0];
            }
        }

        public long TimeTick {
            get {
                return (long)data[1];
            }
        }

        public string userId {
            get {
                return (string)data[2];
            }
        }

        public int replyId {
            get {
                return (int)data[3];
            }
            set {
                data[3] = value;
            }
        }

        public long replyTimeTick {
            get {
                return (long)data[4];
            }
            set {
                data[4] =  value;
            }
        }

        public int errorCode {
            get {
                return (int)data[5];
            }
        }

        public static Message newMsg(object[] data)
        {
            return new Message() {
                data =  data
            };
        }


        public static byte[] msg2Bytes(Message msg)
        {
            MemoryStream ms =null;
            byte[] sendBytes =null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                ms = new MemoryStream();
                formatter.Serialize(ms, msg);
                byte[] serBytes = ms.ToArray();
                sendBytes = new byte[serBytes.Length + 4];
                // The prefix counts its own four bytes, so a 100-byte body gives a prefix of 104
                // and a 104-byte frame. BitConverter uses the machine's byte order.
                Array.Copy(BitConverter.GetBytes(serBytes.Length + 4), 0, sendBytes, 0, 4);
                Array.Copy(serBytes, 0, sendBytes, 4, serBytes.Length);
            }
            finally
            {
                if (ms != null)
                {
                    try
                    {
                        ms.Close();
                    }catch(Exception){}
                    try
                    {
                        ms.Dispose();
                    }catch(Exception){}
                }
            }


            return sendBytes;
        }

        public static Message byte2Msg(byte[] bytes)
        {
            MemoryStream ms = null;
            Message msg = null;
            try
            {
                // Reads the total frame length from the first four bytes, so the array needs at
                // least four bytes.
                int len = BitConverter.ToInt32(bytes, 0);
                // A length below 4 or past the end of the buffer is rejected. Bytes after len are
                // ignored: with len 104 in a 120-byte buffer, bytes 4 to 103 are used.
                if (len < 4 || len > bytes.Length)
                {
                    throw new ArgumentOutOfRangeException("bytes", "message length " + len + " does not fit buffer of " + bytes.Length + " bytes");
                }
                byte[] ms_bytes = new byte[len - 4];
                Array.Copy(bytes, 4, ms_bytes, 0, len - 4);
                BinaryFormatter formatter = new BinaryFormatter();
                MsgBinder binder = new MsgBinder();
                // The binder limits which types the formatter may resolve.
                formatter.Binder = binder;
                ms = new MemoryStream(ms_bytes);
                msg = (Message)formatter.Deserialize(ms);
            }
            finally
            {
                if (ms != null)
                {
                    try
                    {
                        ms.Close();
                    }catch(Exception){}
                    try
                    {
                        ms.Dispose();
                    }catch(Exception){}
                }
            }
            return msg;
        }

        public override string ToString() {
            // TimeTick is read as DateTime ticks, which matches the DateTime.Now.Ticks that
            // callers send.
            return "(" + new DateTime(TimeTick).ToLongTimeString() + "):" + userId + "," + MsgId ;
        }
    }

    public class MsgBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only Message is named on the wire: its data holds primitives, strings and their
            // arrays, which need no binding. Any other type is refused, not loaded.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // Compares the full type name only; the assembly name from the stream is not checked.
            if (typeof(Message).FullName.Equals(typeName))
                return asm.GetType(typeName);
            throw new System.Runtime.Serialization.SerializationException("type not allowed: " + typeName);
        }
    }
}
