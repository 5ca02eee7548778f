/*
 * Keeps the object holding these load settings alive across scene loads by calling
 * DontDestroyOnLoad in both Awake and Start.
 */
using UnityEngine;

public class LoadTarget : MonoBehaviour
{
    public string MachineName;
    public string LoadType;
    public bool IsHighRoller;
    public int Rarity;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
