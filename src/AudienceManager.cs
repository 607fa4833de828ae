/*
 * Spawns a randomly thinned crowd of spectator sprites across two mirrored stands, picks an
 * audience sound clip from the head count, and runs staggered cheer animations in a coroutine.
 * CreateAudience fills AudienceList and AudienceCount, which Cheer later shuffles and animates.
 * CheerLength and CheerStarted let only one cheer loop run at a time, while extra calls just add
 * time. Both methods call AudioManager.instance, so that must already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudienceManager : MonoBehaviour
{

    public static AudienceManager instance; 
    /// <summary>
    /// This field also serves as CreateAudience's moving seat cursor, and the loop resets it to
    /// startingposition2 between stands.
    /// </summary>
    private Vector3 startingposition = new Vector3(-28.9f,2.1f,0f);
    private Vector3 startingposition2 = new Vector3(-17f,2.1f,0f);
    private Vector3 xdistance = new Vector3(0.6f,0,0);
    private Vector3 ydistance = new Vector3(0, 0.25f, 0);
    private Vector3 rowdistance = new Vector3(0f, -1f, 0);
    private Vector3 tempposition;
    private Transform NewSpectator;
    private int seatrows = 12;
    private int spectatorsinrow = 4;
    /// <summary>
    /// Each spawned spectator takes the next sorting order, so later seats draw over earlier ones.
    /// </summary>
    private int layercount = 90;
    private List<Transform> AudienceList = new List<Transform>();
    public Transform SpectatorPrefab;
    public Transform SpectatorPrefab2;
    public Transform SpectatorPrefab3;
    public Transform SpectatorPrefab4;
    public Transform SpectatorPrefab5;
    private bool CheerStarted;
    public int AudienceCount;
    public float CheerLength;
    void Awake()
    {
        // A second copy logs a warning and stays alive, but the first copy remains the registered
        // instance.
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of AudienceManager found!");
            return;
        }

        instance = this;
        
    }


    /// <summary>
    /// percentage is the chance, from 0 to 100, that a seat gets a spectator. Random.Range(0, 100)
    /// returns 0 to 99, so 100 fills all 96 seats (2 stands of 12 rows of 4) and 0 fills none.
    /// </summary>
    public void CreateAudience(float percentage)
    {
        Debug.Log("Audience excitedness: " + percentage+ " / 100 %");
        for(int i = 1; i <= 2; i++)
        {
            for (int j = 1; j <= seatrows; j++)
            {
                tempposition = startingposition;
                for (int k = 1; k <= spectatorsinrow; k++)
                {
                    if (UnityEngine.Random.Range(0, 100) < percentage)
                    {
                        // The integer overload excludes the upper bound, so this yields 0 to 4,
                        // one index per prefab.
                        int prefabIndex = UnityEngine.Random.Range(0, 5);
                        if (prefabIndex == 0) 
                        {
                            NewSpectator = Instantiate(SpectatorPrefab, startingposition, Quaternion.identity);
                        }
                        else if (prefabIndex == 1)
                        {
                            NewSpectator = Instantiate(SpectatorPrefab2, startingposition, Quaternion.identity);
                        }
                        else if (prefabIndex == 2)
                        {
                            NewSpectator = Instantiate(SpectatorPrefab3, startingposition, Quaternion.identity);
                        }
                        else if (prefabIndex == 3)
                        {
                            NewSpectator = Instantiate(SpectatorPrefab4, startingposition, Quaternion.identity);
                        }
                        else if (prefabIndex == 4)
                        {
                            NewSpectator = Instantiate(SpectatorPrefab5, startingposition, Quaternion.identity);
                        }


                        if (i == 2)
                        {
                            // With a prefab x scale of 1 this gives -1, which mirrors the sprite
                            // for the second stand.
                            NewSpectator.localScale += new Vector3(-2, 0, 0);
                        }

                        NewSpectator.GetComponent<SpriteRenderer>().sortingOrder = layercount;

                        AudienceList.Add(NewSpectator);
                        layercount += 1;
                        AudienceCount += 1;

                    }
                    
                    // Empty seats still advance the cursor, so skipped spectators leave gaps.
                    // Stand 1 steps 0.6 left and 0.25 down per seat, and stand 2 steps 0.6 right
                    // and 0.25 down.
                    if (i == 1)
                    {
                        startingposition += -xdistance -ydistance;
                    }
                    else
                    {
                        startingposition += xdistance - ydistance;

                    }
                }

                // Each row restarts from its first seat and moves one unit lower.
                startingposition = tempposition;
                startingposition += rowdistance;

            }

            startingposition = startingposition2;

        }

        // AudienceCount accumulates over calls: above 65 uses clip 3, 16 to 65 uses clip 2, and 15
        // or fewer uses clip 1.
        if (AudienceCount > 65)
        {
            AudioManager.instance.ChangeAudienceClip(3);
            return;
        }
        else if (AudienceCount > 15)
        {
            AudioManager.instance.ChangeAudienceClip(2);
            return;
        }
        else
        {
            AudioManager.instance.ChangeAudienceClip(1);
        }
    }

    /// <summary>
    /// Run through StartCoroutine. If a cheer is already running, the call only lengthens it.
    /// </summary>
    public IEnumerator Cheer(float length)
    {
        CheerLength += length;
        if (CheerStarted) yield break;
        CheerStarted = true;
        
        AudioManager.instance.StartAudienceSounds();
        
        // A Fisher–Yates shuffle, so spectators start cheering in random order, each at least 0.01
        // s after the last.
        for (int i = 0; i < AudienceList.Count; i++) {
            Transform temp = AudienceList[i];
            int randomIndex = UnityEngine.Random.Range(i, AudienceList.Count);
            AudienceList[i] = AudienceList[randomIndex];
            AudienceList[randomIndex] = temp;
        }
        foreach (Transform SpectatorTransform in AudienceList)
        {
            SpectatorTransform.GetComponent<Animator>().SetTrigger("Cheer");
            yield return new WaitForSeconds(.01f);
        }

        // The countdown starts only after every trigger is sent. Time added by calls during this
        // loop extends the wait.
        while (CheerLength > 0)
        {
            CheerLength -= Time.deltaTime;
            yield return null;
        }
        AudioManager.instance.FadeOutAudienceSounds();

        for (int i = 0; i < AudienceList.Count; i++)
        {
            Transform temp = AudienceList[i];
            int randomIndex = UnityEngine.Random.Range(i, AudienceList.Count);
            AudienceList[i] = AudienceList[randomIndex];
            AudienceList[randomIndex] = temp;
        }

        foreach (Transform SpectatorTransform in AudienceList)
        {
            SpectatorTransform.GetComponent<Animator>().SetTrigger("StopCheer");
            yield return new WaitForSeconds(.01f);
        }

        // Cleared only after every StopCheer trigger has been sent, so a new cheer cannot start
        // partway through; a cheer asked for meanwhile starts now.
        CheerStarted = false;
        // Passing 0 adds no time, so the restarted cheer runs only for the time already queued.
        if (CheerLength > 0) StartCoroutine(Cheer(0));

    }
}
