/*
 * Reads little-endian fields from a BinaryReader into ints, floats, booleans, geometry types,
 * colours and length-prefixed strings. Each helper advances the reader by exactly the bytes it
 * consumes, so callers must read fields in the order they were written.
 */
using System.IO;

//------------------------------------
//      データ変換
//------------------------------------
public class Conv {
    //------------------------------------
//      コンストラクタ
//------------------------------------
    public Conv() {
    }
    public static int ReadInt(BinaryReader br) {
        return br.ReadInt32();
    }

    public static int ReadByte(BinaryReader br) {
        // Reads one signed byte, so 0xFF comes back as -1, not 255.
        return br.ReadSByte();
    }

    public static float ReadFloat(BinaryReader br) {
        return br.ReadSingle();
    }

    public static double ReadDouble(BinaryReader br) {
        return br.ReadDouble();
    }

    public static bool ReadBool(BinaryReader br) {
        // A boolean takes four bytes, and any nonzero value is true.
        bool    ret     = (br.ReadInt32() == 0) ? false : true;
        return ret;
    }

    public static Point ReadPoint(BinaryReader br) {
        int x   = br.ReadInt32();
        int y   = br.ReadInt32();
        return new Point(x, y);
    }

    public static Size ReadSize(BinaryReader br) {
        int cx      = br.ReadInt32();
        int cy      = br.ReadInt32();
        Size size   = new Size(cx, cy);
        return size;
    }

    public static RECT ReadRect(BinaryReader br) {
        // Four ints in left, top, right, bottom order.
        int left    = br.ReadInt32();
        int top     = br.ReadInt32();
        int right   = br.ReadInt32();
        int bottom  = br.ReadInt32();

        return new RECT(left, top, right, bottom);
    }

    public static COLOR ReadColor(BinaryReader br) {
        // Stored as packed ARGB, but the stored alpha is discarded and the colour is made opaque.
        uint    rgb     = br.ReadUInt32();
        COLOR   col     = new COLOR();
        col.SetValue(rgb);

        col.a   = 255;

        return col;
    }

    public static string ReadStr(BinaryReader br) {
        // The length counts the text bytes plus a terminator. The code reads nLen-1 bytes of text,
        // then consumes and drops one more byte; nLen 4 reads 3 bytes of text, and nLen 0 or below
        // reads nothing and returns empty.
        int         nLen    = br.ReadInt32();
        byte[]      buf     = null;

        if (nLen >= 1) {
            if (nLen >= 2) {
                buf         = br.ReadBytes(nLen - 1);
            }
            //  終端文字を取得
            br.ReadByte();
        }


        if (buf != null) {
            // A lone zero byte is treated as an empty string.
            if (buf.Length == 1 && buf[0] == 0) {
                return string.Empty;
            }


            string  str     = System.Text.Encoding.UTF8.GetString(buf);

            // A trailing NUL inside the text is trimmed as well.
            if (str[str.Length - 1] == 0) {
                str     = str.Substring(0, str.Length - 1);
            }
            return str;
        }
        return string.Empty;
    }

    /// <summary>
    /// Works like the ReadStr above, but the caller supplies the length instead of the stream.
    /// </summary>
    public static string ReadStr(BinaryReader br, int nLen) {
        byte[]      buf     = null;

        if (nLen >= 1) {
            if (nLen >= 2) {
                buf         = br.ReadBytes(nLen - 1);
            }
            //  終端文字を取得
            br.ReadByte();
        }


        if (buf != null) {
            if (buf.Length == 1 && buf[0] == 0) {
                return string.Empty;
            }


            string  str     = System.Text.Encoding.UTF8.GetString(buf);

            if (str[str.Length - 1] == 0) {
                str     = str.Substring(0, str.Length - 1);
            }
            return str;
        }
        return string.Empty;
    }
}
