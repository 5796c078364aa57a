using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public Slider loader;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        loader.value = Mathf.Lerp(loader.value, 1, Time.deltaTime);
    }
}
