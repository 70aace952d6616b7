/*
 * Shows exactly one of the parts objects at a time, starting with showIndex, and steps through
 * them with the right and left arrow keys, wrapping at both ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class PF : MonoBehaviour
{
    public int showIndex;
    public List<GameObject> parts;
    void Start()
    {
        Activate(showIndex);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow)){
            Switch(true);
        }

        if(Input.GetKeyDown(KeyCode.LeftArrow)){
            Switch(false);
        }
    }

    public void Switch(bool right){
        int rightInt = right ? 1 : -1;
        // Wraps around: with 3 parts, stepping left from 0 gives 2 and stepping right from 2 gives
        // 0.
        int tempIndex = showIndex + rightInt;

        if(tempIndex < 0){
            tempIndex = parts.Count - 1;
        }

        if(tempIndex >= parts.Count){
            tempIndex = 0;
        }

        showIndex = tempIndex;
        Activate(tempIndex);
    }

    void Activate(int index){
        //Deactivate All the other parts
        for (int i = 0; i < parts.Count; i++)
        {
            if(index != i){
                parts[i].SetActive(false);
            }
        }
        //Activate the current one.
        parts[index].SetActive(true);
    }
}
