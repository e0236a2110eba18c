//------------------------------------------
//     カラー
//------------------------------------------
public class COLOR {
    /// <summary>
    /// Channels are plain ints and nothing here clamps them, so GetValue and Value only pack
    /// correctly when each channel lies in 0–255.
    /// </summary>
    public int      a;
    public int      r;
    public int      g;
    public int      b;

    //------------------------------------------
    //     コンストラクタ
    //------------------------------------------
    public COLOR(int r2, int g2, int b2, int a2) {
        a   = a2;
        r   = r2;
        g   = g2;
        b   = b2;
    }

    //------------------------------------------
    //     コンストラクタ
    //------------------------------------------
    public COLOR(int r2, int g2, int b2) {
        // The three-argument form makes an opaque colour with alpha 255.
        a   = 255;
        r   = r2;
        g   = g2;
        b   = b2;
    }

    //------------------------------------------
    //     コンストラクタ
    //------------------------------------------
    public COLOR() {
        a   = 255;
        r   = 0;
        g   = 0;
        b   = 0;
    }

    //------------------------------------------
    //     値の取得
    //------------------------------------------
    public uint GetValue() {
        uint    value   = 0;
        // Packs as ARGB with alpha in the top byte, then red, green and blue; for example r=255,
        // g=128, b=0, a=255 gives 0xFFFF8000.
        value   = ((uint)a) << 24 | ((uint)r) << 16 | ((uint)g) << 8 | ((uint)b);
        return value;
    }

    //------------------------------------------
    //     値の設定
    //------------------------------------------
    public void SetValue(uint rgb) {
        // Reverses GetValue by shifting each channel down and masking it to one byte, so
        // 0xFFFF8000 yields a=255, r=255, g=128, b=0.
        a   = ((int)(rgb >> 24)) & 0xFF;
        r   = ((int)(rgb >> 16)) & 0xFF;
        g   = ((int)(rgb >> 8)) & 0xFF;
        b   = ((int)(rgb)) & 0xFF;
    }

    //------------------------------------------
    //     複製
    //------------------------------------------
    public COLOR  Clone() {
        // MemberwiseClone is enough because all four fields are value types, so the copy shares no
        // state with the source.
        return (COLOR)MemberwiseClone();
    }
    //------------------------------------------
    //     比較
    //------------------------------------------
    public bool Equals(COLOR color) {
        // Compares all four channels, alpha included; a null argument throws on the field read.
        if (a != color.a || r != color.r || g != color.g || b != color.b) {
            return false;
        }
        return true;
    }

    //------------------------------------------
    //     値の作成
    //------------------------------------------
    public static uint Value(int r2, int g2, int b2, int a2) {
        // Uses the same ARGB layout as GetValue without building an object; the cast to uint keeps
        // the bits when alpha 255 makes the int negative.
        return (uint)(b2 | (g2 << 8) | (r2 << 16) | (a2 << 24));
    }

    //------------------------------------------
    //     値の作成
    //------------------------------------------
    public static uint Value(int r2, int g2, int b2) {
        // Defaults alpha to 255, matching the three-argument constructor.
        return Value(r2, g2, b2, 255);
    }

    //------------------------------------------
    //     白
    //------------------------------------------
    public static COLOR white() {
        // Each call returns a new instance, so a caller can change it without affecting other
        // callers.
        COLOR   c = new COLOR(255, 255, 255);
        return c;
    }

    //------------------------------------------
    //     黒
    //------------------------------------------
    public static COLOR black() {
        COLOR   c = new COLOR(0, 0, 0);
        return c;
    }
}
