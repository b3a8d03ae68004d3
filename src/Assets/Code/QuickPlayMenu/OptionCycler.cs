using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script cycles a list of gameobjects and sets only one at a time to active.
/// It can also randomise the option and has parameters for scaled animations.
/// </summary>
public class OptionCycler : MonoBehaviour
{
    public List<GameObject> itemsToCycle;
    public int currentItem;
    public bool Randomise;
    public CanvasGroup cover;

    private Vector3 initialIconSize, initialCoverSize;
    private float selectedScale = 1.5f;


	/// <summary>
	/// Needs at least one item. Item 0's scale is taken as the resting scale for every item.
	/// </summary>
	void Start ()
    {
        if (Randomise)
        {
            currentItem = UnityEngine.Random.Range(0, itemsToCycle.Count);
        }


        initialIconSize = itemsToCycle[0].transform.localScale;
        if (cover != null)
        {
            initialCoverSize = cover.transform.localScale;
        }
    }
	

	/// <summary>
	/// Reasserts the single active item every frame, so currentItem can be set directly. The scale
	/// and alpha eases move a fixed fraction per frame, so their speed depends on frame rate.
	/// </summary>
	void Update ()
    {
        // cycle animations
        for (int i = 0; i < itemsToCycle.Count; i++)
        {
            // set active index as only one
            if (i == currentItem)
            {
                itemsToCycle[i].SetActive(true);
            }
            else
            {
                itemsToCycle[i].SetActive(false);
            }

            // dim every item all the time
            itemsToCycle[i].transform.localScale = Vector3.Lerp(itemsToCycle[i].transform.localScale, initialIconSize, 0.2f);
        }

        // animate cover if exists
        if (cover != null)
        {
            cover.alpha = Mathf.Lerp(cover.alpha, 0f, 0.1f);
            cover.transform.localScale = Vector3.Lerp(cover.transform.localScale, initialCoverSize, 0.2f);
        }
    }
    

    // cycle up
    public void CycleUp ()
    {
        // Wraps from the last item to 0. CycleDown wraps the other way.
        currentItem++;

        if (currentItem > itemsToCycle.Count - 1)
        {
            currentItem = 0;
        }

        if (cover != null)
        {
            cover.alpha = 1f;
            float coverMod = 0.6f;
            cover.transform.localScale = new Vector3(selectedScale * coverMod, selectedScale * coverMod, selectedScale * coverMod);
        }
        // Pops the new item to 1.5 and the cover to 0.9. Update then eases both back.
        itemsToCycle[currentItem].transform.localScale = new Vector3(selectedScale, selectedScale, selectedScale);
    }



    // cycle down
    public void CycleDown ()
    {
        currentItem--;

        if (currentItem < 0)
        {
            currentItem = itemsToCycle.Count - 1;
        }

        if (cover != null)
        {
            cover.alpha = 1f;
            float coverMod = 0.6f;
            cover.transform.localScale = new Vector3(selectedScale * coverMod, selectedScale * coverMod, selectedScale * coverMod);
        }
        itemsToCycle[currentItem].transform.localScale = new Vector3(selectedScale, selectedScale, selectedScale);
    }
}
