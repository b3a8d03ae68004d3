using UnityEngine; using System.Collections;

public class GameDataManager : MonoBehaviour
{

    public GameMode gameType;

    // Use this for initialization
    void Start()
    {
        // Without a saved value, AudioController's current global volume stays as it is.
        if (ES2.Exists("SaveData.txt?tag=soundVol"))
        {
            AudioController.SetGlobalVolume(ES2.Load<float>("SaveData.txt?tag=soundVol"));
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
