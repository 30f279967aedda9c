using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the background bar and the value text of a profile bar; it has no behaviour of its own.
/// </summary>
public class CharacterProfileBar : MonoBehaviour
{
    [SerializeField]
    protected Image backgroundBar;
    [SerializeField]
    protected Text value;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
