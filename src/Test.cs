using UnityEngine;

// Place this in a GameObject if you want to see how it serializes in the inspector.
[System.Serializable]
[ExecuteInEditMode]
public class Test : MonoBehaviour
{
    public DictionaryStringInt dictionary1 = new DictionaryStringInt();
    public HashSetFloat dictionary2 = new HashSetFloat();

	/// <summary>
	/// Fills sample entries so the inspector shows how each type is stored; running again
	/// overwrites the same keys and skips the same floats.
	/// </summary>
	void Start ()
	{
	    dictionary1.SetValue("asdas", 123);
	    dictionary1.SetValue("as54das", 123);
        dictionary2.Add(1231.423f);
	    dictionary2.Add(42342.3f);
	}
	
	void Update () {
		
	}
}
