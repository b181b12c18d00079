/*
 * Shows a row of star icons over a world transform. ShowStar uses GetStar to find the entry for
 * that transform; if there is none, it builds a half-transparent backing sized to the star count
 * and fills it left to right with icons. Start must run before ShowStar, since it creates the
 * parent container.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;

public class UI_BonusStars : MonoBehaviour {
	public static UI_BonusStars instance;

	public LUIRect container;

	public class Star
	{
		public LUI_Image container_star;
		public Transform target;
		/// <summary>
		/// Set to 0.05 when an entry is created and again on each later ShowStar call for the same
		/// transform.
		/// </summary>
		public float timer;
	}

	public List<Star> stars = new List<Star>();

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		LUI_Core.instance.Setup();
		container = LUI_Core.instance.AddEmptyContainer("Stars");
	}

	public Star GetStar(Transform t)
	{
		foreach (Star star in stars)
		{
			// A destroyed target compares equal to null in Unity, so its entry is skipped.
			if (star.target != null)
			{
				if (star.target.Equals(t))
				{
					return star;
				}
			}
		}
		return null;
	}

	public void ShowStar(Transform t, int s)
	{
		if(t == null)
		{
			return;
		}

		// Zero or negative counts add nothing.
		if(s > 0)
		{
			float iconSize = 25.0f;

			Star star = GetStar(t);
			if(star == null)
			{
				var newStar = new Star();
				newStar.target = t;
				newStar.timer = 0.05f;

				// Width grows with the count: for example, s = 3 gives a backing of 75 by 25.
				newStar.container_star = LUI_Core.instance.AddImage("Common/MouseHoverBackground", Position.topLeft, Position.topLeft, Vector2.zero,  new Vector2(iconSize*s, iconSize), container);
				newStar.container_star.SetImageAlpha(0.5f);
				newStar.container_star.DrawAtWorldPosition(t.position);
				
				List<object> listOfIcons = new List<object>();

				for(int i = 0; i < s; i++)
				{
					var icon = LUI_Core.instance.AddImage("Common/bonusStar", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(iconSize, iconSize), newStar.container_star);
					listOfIcons.Add(icon);
				}

				LUI_Utilities.FillRectsHorizontally(listOfIcons, newStar.container_star);

				stars.Add(newStar);
			}
			else
			{
				// An existing entry keeps its icons and size even if s differs; only its timer is
				// reset.
				star.timer = 0.05f;
			}

			
			
		}
	}


	// Update is called once per frame
	void Update () {
		
	}
}
