/*
 * Saves and loads one object as AES-encrypted JSON in a file named "user" inside a given
 * directory, pairing Crypt with LitJson. Save creates the directory if needed, and IsUserFile
 * tests whether that file exists.
 */
using System.IO;

//============================
//  ファイル管理
//============================
public class FileController {

    //--------------------------
    //  ファイル判定
    //--------------------------
    public static bool IsUserFile(string path)
    {
        string  file    = path + "/user";
        return File.Exists(file);
    }

    //--------------------------
    //  データの読み込み
    //--------------------------
    public static T Load<T>(string path) where T : class
    {
        string      file    = path + "/user";
        byte[]      load    = null;
        try {
            // Only an IOException (which includes a missing file or directory) yields null;
            // decryption and JSON errors reach the caller.
            load            = File.ReadAllBytes(file);
        } catch (IOException)
        {
            return null;
        }
        string      text    = Crypt.Decrypt(load);
        return LitJson.JsonMapper.ToObject<T>(text);
    }

    //----------------------------
    //  データの保存
    //----------------------------
    public static bool Save<T>(string path, T data) where T : class
    {
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }

        string      file    = path + "/user";
        string      json    = LitJson.JsonMapper.ToJson(data);
        byte[]      save    = Crypt.Encrypt(json);

        try {
            // Any write failure returns false, while serialization and encryption errors above,
            // outside the try, reach the caller.
            File.WriteAllBytes(file, save);
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }
}
