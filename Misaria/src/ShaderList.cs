/*
 * Resolves shaders by name: Shader.Find first, then the LIST array of App's SHADER_LIST component,
 * and lastly "Diffuse" with a warning.
 */
using UnityEngine;

public class ShaderList : MonoBehaviour
{
    public Shader[] LIST;

    public ShaderList()
    {
    }


    /// <summary>
    /// Null entries are skipped and the first name match wins.
    /// </summary>
    Shader GetShader(string strName) {
        foreach(Shader sh in LIST) {
            if (sh != null && sh.name==strName) {
                return sh;
            }
        }
        return null;
    }

    public static Shader Find(string strName)
    {
        Shader shader = Shader.Find(strName);
        if (shader != null) {
            return shader;
        }
        if (App.Instance != null && App.Instance.SHADER_LIST != null) {
            shader = App.Instance.SHADER_LIST.GetShader(strName);
        }
        if (shader != null) {
            return shader;
        }
        shader = Shader.Find("Diffuse");
        Debug.LogWarning(strName + " shader not found! fallback to diffuse!");
        return shader;
    }
}
