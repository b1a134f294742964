/*
 * Scrolls the attached scroll bar from 0 toward 1 after a delay, then raises Finished.
 * ResetAndStart sets a flag that Update uses to rewind the bar, and a delayed callback later turns
 * scrolling on.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollBar))]
public class AutoPanelScroll : MonoBehaviour {

	[SerializeField]
	private float _scrollDelay = 1f;

	[SerializeField]
	private float _scrollSpeed;

	private UIScrollBar _scrollBar;
	private float _currentValue;
	private float _size;
	private bool _reset;
	private bool _active;

	public delegate void OnFinished();
	public event OnFinished Finished;

	void Start () 
	{
		_scrollBar = GetComponent<UIScrollBar>();
		ResetAndStart();
	}

	public void ResetAndStart()
	{
		_reset = true;
		this.PerformActionWithDelay(_scrollDelay, ()=>{_active = true;});
	}

	void Update () 
	{
		if (_reset) 
		{
			_scrollBar.value = 0f;
			_active = false;
			_reset = false;
		}

		if (_active) 
		{
			if (_scrollBar.value < 1f) 
			{
				// Adds the step once per Update call, so a speed of 0.01 takes about 100 frames to
				// reach 1.
				_scrollBar.value += _scrollSpeed;
			}
			else
			{
				_active = false;
				if (Finished != null) 
				{
					Finished();
				}
			}
		}
	}



}
