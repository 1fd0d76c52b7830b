/*
 * Lays out a looping carousel of widgets along a Bezier curve through curvePointList, driven by
 * one shared position rate in [0,1). NGUI press and drag messages move the rate. On release the
 * carousel either flicks one item left or right or snaps the nearest item to the curve's end,
 * through a HOTween tween on currentWidgetRate whose updates re-run the layout. widgetState tracks
 * the phase, and a press held 0.7 s without dragging fires onLongClick instead of a tap.
 */
using UnityEngine;
using Holoville.HOTween;

public class MainWidgetControl : MonoBehaviour
{
    public enum MainWidgetState
    {
        None,
        Drag,
        Move,
        RePosition,
        PositionComplete,
    }

    [System.Serializable]
    public class WidgetItem
    {
        public int index;
        public float curveLength;
        public Transform target;
    };

    int widgetListCount = 0;
    public Vector2 widgetScaleMinMax = new Vector2(0.5f, 1f);
    public float currentWidgetRate = 0f;
    public int selectIndex;
    /// <summary>
    /// Spacing between neighbours as a fraction of the curve, 1 divided by the item count, so 4
    /// items sit 0.25 apart.
    /// </summary>
    private float widgetItemRate = 1f;
    public MainWidgetState widgetState;
    public System.Collections.Generic.List<WidgetItem> widgetList;
    Holoville.HOTween.Tweener tweenCenter;

    /// <summary>
    /// Local positions copied from curvePointList by SetCurvePointList; moving those transforms
    /// later has no effect until it is called again.
    /// </summary>
    [SerializeField]
	private Vector3[] arrPointList;
	public Transform[] curvePointList;
    public System.Action  onClick;
    public System.Action  onLongClick;
    public System.Action  onChangePosition;   // 위젯 움직일 때 (포지션조정, 탭)
    public System.Action  onCompletePosition; // 포지션 이동 완료 되었을 때
	bool isPressed = false;
	bool isLongClick = false;
	float lastPressTime = 0f;
	Vector3 prevTouchPos;
	Vector3 prevTouchDelta;

	void Start()
	{
		InitWidget();
	}

	void Update()
	{
		// Update only watches for a long press and otherwise disables itself until OnPress
		// re-enables it. A long press sets isLongClick so the matching release is ignored, then
		// snaps the carousel.
		if (isPressed && widgetState == MainWidgetState.None && onLongClick != null)
		{
			if (Time.realtimeSinceStartup - lastPressTime > 0.7f)
			{
				isPressed = false;
				isLongClick = true;
                onLongClick();

				SetWidgetState(MainWidgetState.RePosition);
			}
		}
		else
			enabled = false;
	}

    public void OnPress(bool pressed)
    {
        isPressed = pressed;
        lastPressTime = Time.realtimeSinceStartup;

        if (pressed)
        {
            enabled = true;
            isLongClick = false;
            prevTouchPos = Input.mousePosition;
            SetWidgetState(MainWidgetState.None);
        }
        else
        {
            if (isLongClick)
            {
                isLongClick = false;
                return;
            }

            if (widgetState == MainWidgetState.None && onClick != null)
            {
                onClick();
            }

            // A release during a drag that moved more than 5 px in its last event, and still has
            // the center item it had at press, steps one item in the drag direction. Any other
            // release snaps the nearest item to the center.
            if (widgetState == MainWidgetState.Drag && Mathf.Abs(prevTouchDelta.x) > 5f && GetCenterIndex() == selectIndex)
            {
                if (prevTouchDelta.x < 0)
                {
                    MoveLeft();
                }
                else
                {
                    MoveRight();
                }
            }
            else
            {
                SetWidgetState(MainWidgetState.RePosition);
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (!isPressed) return;

        prevTouchDelta = delta;

        Vector3 position = Input.mousePosition;
        float deltaX = position.x - prevTouchPos.x;

        // prevTouchPos only advances while dragging, so the 5 px threshold is measured from the
        // press point. Each pixel of drag then moves the rate by 0.0005, so 200 px to the left
        // adds 0.1.
        if (widgetState == MainWidgetState.None)
        {
            float dist = 5f;
            if (Mathf.Abs(deltaX) > dist)
            {
                SetWidgetState(MainWidgetState.Drag);
            }
        }
        else if (widgetState == MainWidgetState.Drag)
        {
            AddWidgetPosition(-deltaX * 0.0005f);
            prevTouchPos = position;
        }
    }

    public void InitWidget()
    {
        widgetListCount = 0;
        widgetItemRate = 1f;

        if (widgetList != null)
        {
            widgetListCount = widgetList.Count;
            widgetItemRate = widgetItemRate / widgetListCount;
        }

        SetCurvePointList();
        SetWidgetPosition(0f);
        SetWidgetState(MainWidgetState.None);
    }

    public void SetCurvePointList()
    {
        // Null entries become Vector3.zero.
        arrPointList = System.Array.ConvertAll<Transform, Vector3>(curvePointList, (a) => {
            return (a == null) ? Vector3.zero : a.localPosition;
        });
    }

    public void SetWidgetState(MainWidgetState widgetState)
    {
        this.widgetState = widgetState;

        // None stops any running tween and records the current center as selectIndex.
        // PositionComplete passes through None before raising onCompletePosition, so handlers see
        // the settled selectIndex. Move only stores the state.
        if (widgetState == MainWidgetState.None)
        {
            StopTweener();
            selectIndex = GetCenterIndex();
        }
        else if (widgetState == MainWidgetState.RePosition)
        {
            MoveWidgetCenter(GetCenterIndex());
        }
        else if (widgetState == MainWidgetState.PositionComplete)
        {
            SetWidgetState(MainWidgetState.None);

            if (onCompletePosition != null)
            {
                onCompletePosition();
            }
        }
    }

    public void SetWidgetPosition(float rate)
    {
        currentWidgetRate = RateAbsCheck(rate);

        for (int i = 0; i < widgetListCount; ++i)
        {
            // Item i sits at the shared rate plus i spacings, wrapped into [0,1). Scale is largest
            // at the curve's ends and smallest at its middle: with min 0.5 and max 1, rate 0 gives
            // 1, 0.25 gives 0.75 and 0.5 gives 0.5.
            float wRate = RateAbsCheck(currentWidgetRate + widgetItemRate * i);
            widgetList[i].curveLength = wRate;
            widgetList[i].target.localPosition = FGUtil.SplineBezier(wRate, arrPointList);
            widgetList[i].index = GetRateIndex(wRate);

            float scale = Mathf.Abs(wRate - 0.5f) * 2f;
            float rangeScale = widgetScaleMinMax.y - widgetScaleMinMax.x;
            scale = scale * rangeScale + widgetScaleMinMax.x;
            widgetList[i].target.localScale = new Vector3(scale, scale);
        }

        if (onChangePosition != null)
        {
            onChangePosition();
        }
    }

    public void AddWidgetPosition(float addRate)
    {
        SetWidgetPosition(addRate + currentWidgetRate);
    }

    public void MoveLeft()
    {
        SetWidgetState(MainWidgetState.Move);
        MoveWidgetCenter(GetCenterIndex() - 1);
    }

    public void MoveRight()
    {
        SetWidgetState(MainWidgetState.Move);
        MoveWidgetCenter(GetCenterIndex() + 1);
    }

    public void MoveWidgetCenter(int indexID)
    {
        float moveTime = 2f;
        float moveRate = 0f;

        selectIndex = GetLoopIndex(indexID);
        WidgetItem wItem = widgetList[selectIndex];

        // The chosen item is brought to rate 0 or 1 the shorter way: at 0.8 it moves +0.2, and at
        // 0.3 it moves -0.3. The relative tween takes 2 s per full curve, so 0.2 takes 0.4 s, and
        // it ignores time scale.
        if (wItem.curveLength > 0.5f)
            moveRate = 1f - wItem.curveLength;
        else
            moveRate = -wItem.curveLength;

        StopTweener();

        if (moveRate != 0)
        {
            tweenCenter = HOTween.To(this, moveTime * Mathf.Abs(moveRate),
            new TweenParms()
                .Prop("currentWidgetRate", moveRate, true)
                .Ease(Holoville.HOTween.EaseType.EaseOutCirc)
                .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                .OnUpdate(() => {
                    SetWidgetPosition(currentWidgetRate);
                })
                .OnComplete(() => {
                    SetWidgetState(MainWidgetState.PositionComplete);
                }));
        }
        else
        {
            SetWidgetState(MainWidgetState.PositionComplete);
        }
    }

    void StopTweener()
    {
        if (tweenCenter != null)
        {
            tweenCenter.Kill();
        }

        tweenCenter = null;
    }

    // custom
    public int GetRateIndex(float rate)
    {
        // Rounds a rate to the nearest item slot by shifting half a spacing before flooring: with
        // 4 items, 0.3 gives slot 1 and 0.9 wraps to slot 0.
        float f = RateAbsCheck(rate + widgetItemRate * 0.5f);
        return Mathf.FloorToInt(f / widgetItemRate);
    }

    public int GetCenterIndex()
    {
        // The item at rate 0 is the one whose offset cancels the shared rate, hence count minus
        // slot. With 4 items and rate 0.5, slot 2 gives item 2, whose rate 0.5 + 0.5 wraps to 0.
        return GetLoopIndex(widgetListCount - GetRateIndex(currentWidgetRate));
    }

    public float GetIndexRate(int index)
    {
        return index * widgetItemRate;
    }

    float RateAbsCheck(float t)
    {
        // Wraps any rate into [0,1): -0.2 becomes 0.8 and 1.3 becomes 0.3.
        if (t < 0f || t >= 1f)
        {
            t -= Mathf.Floor(t);
        }

        return t;
    }

    public int GetLoopIndex(int index)
    {
        // C# remainder keeps the sign, so -1 with 4 items gives -1 % 4 = -1, which is corrected to
        // 3.
        index = index % widgetListCount;

        if (index < 0) index = index + widgetListCount;

        return index;
    }
}//end class
