using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

public class NewCityMapManager : MonoBehaviour
{
    public string newCity;
    public GameObject button;


    MapMenu mapMenu;

    //Gameobject to which the button should scroll to
    RectTransform target;
    RectTransform contentRect;
    RectTransform buttonRect;
    ScrollRect petaScroller;
    Rect screenRect;
    RectTransform myCanvasRect;
    RectTransform arrowRect;
    RectTransform textRect;

    Coroutine visibilityRoutine;

    // Use this for initialization
    void Awake()
    {
        //Adding 0.88 as the top rect area has a height of 12% of canvas heigth
        screenRect = new Rect(0, 0, Screen.width, 0.88f * Screen.height);

        mapMenu = GetComponent<MapMenu>();
        petaScroller = GetComponent<ScrollRect>();
        buttonRect = button.GetComponent<RectTransform>();
        myCanvasRect = GetComponent<Canvas>().GetComponent<RectTransform>();
        arrowRect = button.transform.GetChild(0).GetComponent<RectTransform>();
        textRect = button.transform.GetChild(1).GetComponent<RectTransform>();

        // Init runs only after MapMenu raises CityMapGenerated, because citiesLookup and
        // mapContent are needed.
        mapMenu.CityMapGenerated += Init;
    }

    void Init()
    {
        // Without a city name, target stays null and Play never starts the check.
        if (newCity != string.Empty)
        {
            GameObject newCityMarker = mapMenu.citiesLookup[newCity].title.transform.parent.gameObject;
            target = newCityMarker.GetComponent<RectTransform>();
            contentRect = mapMenu.mapContent.GetComponent<RectTransform>();

            // Add listener:
            Button myButton = button.GetComponent<Button>();
            myButton.onClick.AddListener(OnButtonClicked);

            Play();
        }
    }

    //If the game object is active again the new city button logic has to run again
    private void OnEnable()
    {
        Play();
    }

    //Method to activate the new city button
    void Play()
    {
        if (target != null)
        {
            // A new coroutine starts on every enable. Unity stops coroutines when the object is
            // deactivated, so they do not pile up. Before Init, target is null and nothing runs.
            visibilityRoutine = StartCoroutine(CheckVisibility());
        }
    }

    //Coroutine that runs if the new city button is activated
    IEnumerator CheckVisibility()
    {
        while (true)
        {
            if (IsVisible())
            {
                HideButton();
            }
            else
            {
                ShowButton();
            }

            // Yielding a plain number waits one frame, so visibility is rechecked every frame.
            yield return 10;
        }
    }

    //If the target is visible the button gets hidden
    private void HideButton()
    {
        button.SetActive(false);
    }

    //Logic to display and position the new city button
    void ShowButton()
    {
        float buttonPosX = 0f;
        float buttonPosY = 0f;

        //The following value is needed for clamping in the Vertical position of the button
        //to staty in the built house map canvas
        float myCanvasTopClamp = 0f;

        //Horizontal anchor of the button and the icon (0 = left, 1 = right)
        float anchorX = 0f;

        //The standard button position on the y axis
        float defaultButtonPosY = 55f + (0.5f * (buttonRect.rect.height));

        //--- Next step: coding arrow/ icon position inside button (as child object) ---//

        //Keep the icon ar the most outer position of the button
        float iconPosX = Mathf.Abs(arrowRect.anchoredPosition.x);

        //The rotation for the icon when at the left button position. The value "-90" is needed for the 45° rotation of the icon
        float iconRotation = -90f;

        //Left and right value of the text position rect
        float minimumTextRect = 20f;
        float maximumTextRect = 0f;

        //Check bool if the new city is horizontally off screen
        bool isOutOfScreen = true;

        //If the button is hidden, it gets visisble
        if (button.activeInHierarchy == false)
        {
            button.SetActive(true);
        }

        //The next lines of code are needed to calculate the button y position between scriptable values and Screen Resolution
        //myCanvasTopClamp (variable name of 77% of the canvas height) is needed for the Photon / in room / Quit button being visible
        myCanvasTopClamp = 0.77f * myCanvasRect.rect.height;

        //In the next step the button y position is calculate in the correct ratio
        buttonPosY = (target.position.y / Screen.height) * myCanvasRect.rect.height;

        // --- Now we check where the button should be positioned at this time --- //

        //Case: left screen position
        if (target.position.x <= 0)
        {
            // The button is anchored to the left edge and pushed inward by 60% of its width, so
            // its centre sits just inside the screen.
            buttonPosX = 0.6f * buttonRect.rect.width;
            anchorX = 0f;
        }
        //Case: right screen position
        else if (target.position.x >= screenRect.width)
        {
            // This is the mirror of the left case: anchored to the right edge, shifted inward, and
            // with the arrow and text padding flipped.
            buttonPosX = 0.6f * buttonRect.rect.width * -1;
            anchorX = 1f;
            iconPosX *= -1;
            iconRotation = 90f;
            minimumTextRect = 0f;
            maximumTextRect = -20f;
        }
        else
        {
            // When the city is horizontally on screen but outside the vertical range, the anchors,
            // position and children all stay as they were last set.
            isOutOfScreen = false;
        }

        //The true anchor setting
        if (isOutOfScreen)
        {
            buttonRect.anchorMin = new Vector2(anchorX, 0);
            buttonRect.anchorMax = new Vector2(anchorX, 0);

            // Calculate position of button
            buttonRect.anchoredPosition = new Vector2(buttonPosX, Mathf.Clamp(buttonPosY, defaultButtonPosY, myCanvasTopClamp));

            //In the last step the position of the child icon is set as well as the text of the child text
            arrowRect.anchorMin = new Vector2(anchorX, arrowRect.anchorMin.y);
            // Equal min and max make the anchor a single point, so anchoredPosition is an offset from
            // that point.
            arrowRect.anchorMax = arrowRect.anchorMin;
            arrowRect.anchoredPosition = new Vector2(iconPosX, arrowRect.anchoredPosition.y);
            arrowRect.rotation = Quaternion.Euler(0f, 0f, iconRotation);

            textRect.offsetMin = new Vector2(minimumTextRect, textRect.offsetMin.y);
            textRect.offsetMax = new Vector2(maximumTextRect, textRect.offsetMax.y);
        }
    }

    //Logic to detect if the target is in the visible camera area
    bool IsVisible()
    {
        // Only x and y are tested against screenRect. A city under the top 12% bar counts as not
        // visible.
        if (screenRect.Contains(target.position))
        {
            return true;
        }

        return false;
    }

    //What happens after the button is pressed
    void OnButtonClicked()
    {
        GameObject activeMap = mapMenu.gameObject;

        ScrollRect petaScroller = activeMap.GetComponent<ScrollRect>();

        if (petaScroller != null)
        {
            // The animation starts from the current scroll position, so a press mid-scroll
            // continues smoothly.
            StartCoroutine(MoveContainerTo(petaScroller, petaScroller.normalizedPosition, GetScrollPosition(target)));
        }
    }

    // Moves a ScrollRect to a specific position
    IEnumerator MoveContainerTo(ScrollRect petaContainer, Vector2 origin, Vector2 dest)
    {
        float t = 0f;

        // The loop only ends on an exact match with dest. Lerp clamps t to 1, so once about a
        // second of deltaTime has passed the value equals dest.
        while (petaContainer.normalizedPosition != dest)
        {
            petaContainer.normalizedPosition = Vector2.Lerp(origin, dest, t);

            t += Time.deltaTime;

            yield return null;
        }
    }

    // Converts a position into a ScrollRect normalized position
    Vector2 GetScrollPosition(RectTransform target)
    {
        Vector2 pos;

        // The target's anchored position becomes a fraction of the content size, limited to 0..1.
        pos.x = Mathf.Clamp01((target.anchoredPosition.x) / contentRect.rect.width);
        pos.y = Mathf.Clamp01((target.anchoredPosition.y) / contentRect.rect.height);

        //As the PetaMap Id's (which determinates the Order of content size) start up from the center,
        //the map has to scroll to the middle
        pos = pos - new Vector2(0.5f, 0.5f) + pos;

        //Checks if the movement is to big
        pos.x = Mathf.Clamp01(pos.x);
        pos.y = Mathf.Clamp01(pos.y);

        return pos;
    }
}
