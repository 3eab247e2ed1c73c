/*
 * Turns on-screen arrow buttons into static direction events that repeat while held. A
 * pointer-down handler sets a static pressed flag, arms a timer and fires the event at once.
 * Update then counts each held button's timer down and fires again whenever it runs out. Listeners
 * attach to the static events, so they hear presses from any instance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSet : MonoBehaviour
{
    public static Action OnLeft;
    public static Action OnRight;
    public static Action OnUp;
    public static Action OnDown;
    public EventTrigger btnUp, btnLeft, btnRight, btnDown;
    /// <summary>
    /// Seconds between repeats of a held button, and also the delay before the first repeat.
    /// </summary>
    public const float buttonHoldInterval = 0.25f;
    private float downTimer = 0;
    private float leftTimer;
    private float rightTimer;
    private float upTimer;
    /// <summary>
    /// These flags are static, so all instances share them and other classes can read them.
    /// </summary>
    public static bool DownPressed;
    public static bool LeftPressed;
    public static bool RightPressed;
    public static bool UpPressed;

    void Start()
    {
        btnLeft.AddListener(EventTriggerType.PointerDown, OnLeftDown);
        btnLeft.AddListener(EventTriggerType.PointerUp, OnLeftUp);
        btnRight.AddListener(EventTriggerType.PointerDown, OnRightDown);
        btnRight.AddListener(EventTriggerType.PointerUp, OnRightUp);
        btnDown.AddListener(EventTriggerType.PointerDown, OnDownDown);
        btnDown.AddListener(EventTriggerType.PointerUp, OnDownUp);
        btnUp.AddListener(EventTriggerType.PointerDown, OnUpDown);
        btnUp.AddListener(EventTriggerType.PointerUp, OnUpUp);
    }

    void OnLeftDown(BaseEventData e)
    {
        LeftPressed = true;
        // Arming the timer here keeps Update from firing a second event right after the press.
        leftTimer = buttonHoldInterval;
        OnLeft?.Invoke();
    }

    void OnLeftUp(BaseEventData e)
    {
        LeftPressed = false;
    }

    void OnRightDown(BaseEventData e)
    {
        RightPressed = true;
        rightTimer = buttonHoldInterval;
        OnRight?.Invoke();
    }

    void OnRightUp(BaseEventData e)
    {
        RightPressed = false;
    }

    void OnDownDown(BaseEventData e)
    {
        DownPressed = true;
        downTimer = buttonHoldInterval;
        OnDown?.Invoke();
    }

    void OnDownUp(BaseEventData e)
    {
        DownPressed = false;
    }

    void OnUpUp(BaseEventData e)
    {
        UpPressed = false;
    }

    void OnUpDown(BaseEventData e)
    {
        UpPressed = true;
        upTimer = buttonHoldInterval;
        OnUp?.Invoke();
    }

    private void Update()
    {
        // Example: a press fires once and sets the timer to 0.25. Each frame subtracts deltaTime
        // until the timer reaches zero or below; the next frame then fires again and re-arms it. A
        // one-second hold therefore gives roughly three repeats after the first event.
        if (LeftPressed)
        {
            if (leftTimer > 0)
            {
                leftTimer -= Time.deltaTime;
            } else
            {
                leftTimer = buttonHoldInterval;
                OnLeft?.Invoke();
            }
        } else
        {
            // Left and right clear their timers on release. Up and down keep what remains, and the
            // next press overwrites it.
            leftTimer = 0;
        }


        if (RightPressed)
        {
            if (rightTimer > 0)
            {
                rightTimer -= Time.deltaTime;
            } else
            {
                rightTimer = buttonHoldInterval;
                OnRight?.Invoke();
            }
        } else
        {
            rightTimer = 0;
        }

        if (UpPressed)
        {
            if (upTimer > 0)
            {
                upTimer -= Time.deltaTime;
            } else
            {
                upTimer = buttonHoldInterval;
                OnUp?.Invoke();
            }
        }

        if (DownPressed)
        {
            if (downTimer > 0)
            {
                downTimer -= Time.deltaTime;
            }
            else
            {
                downTimer = buttonHoldInterval;
                OnDown?.Invoke();
            }
        }
    }
}
