/*
 * Runs a typewriter-style dialogue for the character Pelle. startSpeech picks one of four string
 * arrays by number and shows its first entry. next steps through the entries, and speechDone hides
 * the box once the array runs out. Each frame, Update glides Pelle to a bobbing talking spot or
 * back out of the way, wobbles its scale while text is still appearing, and reveals more
 * characters of the current line.
 */
using UnityEngine;
using UnityEngine.UI;

public class PelleManagerScript2 : MonoBehaviour
{
    /// <summary>
    /// Characters revealed per second; wordsVisible keeps the fractional progress, which is floored
    /// for display.
    /// </summary>
    public float wordSpeed;
    public float wordsVisible;

    public GameObject DialogueBox;
    public Text dialogue;
    public string currentWords;

    public int speech;
    public int part;
    public string[] speech0;
    public string[] speech1;
    public string[] speech2;
    public string[] speech3;

    public GameObject Pelle;
    public bool talking;
    public Transform outOfTheWay;
    public Transform talkingPosition;

    public ControlScript CS;

    private float timePassed;
    /// <summary>
    /// Captured in Start so the talking wobble oscillates around, and returns to, the original
    /// scale.
    /// </summary>
    public Vector3 PelleStartingLocalScale;

    // Use this for initialization
    void Start()
    {
        PelleStartingLocalScale = Pelle.transform.localScale;
        DialogueBox.active = false;
    }

    // Update is called once per frame
    void Update()
    {

        timePassed += Time.deltaTime;

        if (talking)
        {
            // The target rises and falls by up to 1/6 unit, one cycle about every 6.3 seconds.
            Vector3 bobOffset = Vector3.up * Mathf.Sin(timePassed) / 6;
            // MoveTowards limits each frame's step to 0.6 units, so Pelle glides rather than
            // snapping.
            Pelle.transform.position = Vector3.MoveTowards(Pelle.transform.position, talkingPosition.position + bobOffset, 0.6f);

            if (wordsVisible < currentWords.Length)
            {
                // X shrinks while Z grows by the same amount, up to 1/30, at 20 radians per
                // second.
                Pelle.transform.localScale = new Vector3(PelleStartingLocalScale.x - Mathf.Sin(timePassed * 20) / 30, PelleStartingLocalScale.y, PelleStartingLocalScale.z + Mathf.Sin(timePassed * 20) / 30);
            }
            else
            {
                Pelle.transform.localScale = PelleStartingLocalScale;
            }
        }
        else
        {
            //move out of the way
            Pelle.transform.position = Vector3.MoveTowards(Pelle.transform.position, outOfTheWay.position, 0.6f);
        }

        // Wrapping the timer keeps float precision from coarsening the sine motion in long
        // sessions.
        if (timePassed > 100000)
        {
            timePassed = 0;
        }

        //do the text talking shit here
        wordsVisible += Time.deltaTime * wordSpeed;
        int numVisible = Mathf.FloorToInt(wordsVisible);
        // wordsVisible keeps growing after a line finishes; with length 10 and 12.7 visible, 12 is
        // clamped to 10 so Substring stays in range.
        if (numVisible > currentWords.Length)
        {
            numVisible = currentWords.Length;
        }

        dialogue.text = currentWords.Substring(0, numVisible);
    }

    public void startSpeech(int speechNum)
    {
        talking = true;
        DialogueBox.active = true;
        // Restarting the timer starts the bob and wobble from zero.
        timePassed = 0;

        speech = speechNum; 
        part = 0;
        if (speech == 0)
        {
            sayThing(speech0[part]);
        }
        else if (speech == 1)
        {
            sayThing(speech1[part]);
        }
        else if (speech == 2)
        {
            sayThing(speech2[part]);
        }
        else if (speech == 3)
        {
            sayThing(speech3[part]);
        }
    }

    public void sayThing(string words)
    {
        currentWords = words;
        // Resetting the counter makes each new line type out from its first character.
        wordsVisible = 0;
    }

    public void next()
    {
        // part indexes the array chosen by speech; stepping past its end ends the speech instead.
        part += 1;
        if (speech == 0)
        {
            if (part < speech0.Length)
            {
                sayThing(speech0[part]);
            }
            else
            {
                speechDone();
            }
        }
        else if (speech == 1)
        {
            if (part < speech1.Length)
            {
                sayThing(speech1[part]);
            }
            else
            {
                speechDone();
            }
        }
        else if (speech == 2)
        {
            if (part < speech2.Length)
            {
                sayThing(speech2[part]);
            }
            else
            {
                speechDone();
            }
        }
        else if (speech == 3)
        {
            if (part < speech3.Length)
            {
                sayThing(speech3[part]);
            }
            else
            {
                speechDone();
            }
        }
    }

    public void speechDone()
    {
        talking = false;
        DialogueBox.active = false;
        // Only speech 0 calls InitiateGame on CS; every speech clears doingSpeech.
        if (speech == 0)
        {
            CS.InitiateGame();
        }
        CS.doingSpeech = false;
    }
}
