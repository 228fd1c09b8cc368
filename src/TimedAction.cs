using UnityEngine;

public class TimedAction
{
	public float lifetime;

	private bool unscaledTime;

	private float end;

	public TimedAction(float lifetime, bool unscaledTime = false)
	{
		this.lifetime = lifetime;
		this.unscaledTime = unscaledTime;
	}

	private float Now()
	{
		return unscaledTime ? Time.unscaledTime : Time.time;
	}

	public void Start()
	{
		end = Now() + lifetime;
	}

	public void StartLifetime(float lifetime)
	{
		this.lifetime = lifetime;
		Start();
	}

	public bool TrueDone()
	{
		return Now() >= end;
	}
}
