using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// Raised on every trigger entry, whatever the collider. It stays null until someone
    /// subscribes, which is why it is checked first.
    /// </summary>
    public Action CheckpointActivated;

    // Use this for initialization
    void Start()
    {
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter()
    {
        Debug.Log("Activate");
        if (CheckpointActivated != null)
        {
            CheckpointActivated();
        }
    }
}
