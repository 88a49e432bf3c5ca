using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Lets the player draw one stroke per mouse press. While the button is held, world points are
/// added to a new LineRenderer child, and on release the stroke can become a falling physics body
/// with a polygon collider. The first finished stroke sets MissionManagement.DropCubes and starts a
/// countdown in Timer that sets IsLevelCompleted.GameOver when it reaches zero.
/// </summary>
public class DrawLine2D : MonoBehaviour
{
	public GameObject Pencil;
	public GameObject[] TutorialStuff;
	public bool usePhysics = true;
	public float colliderThickness = 0.1f;
	public float vertexPrecision = 0.01f;
	public Shader shader;
	public Color color;
	public Text TimeText;
	private Vector3 newVertex = Vector3.zero;
	private Vector3 lastVertex = Vector3.zero;
	private bool FirstPress;
	private int timeLeft = 10;

	public static bool CanDraw = true;

	private void Awake()
	{
		timeLeft = 10;
		// Static fields outlive a scene reload, so CanDraw is reset here for each new scene.
		CanDraw = true;
	}

	private void Timer()
	{
		// Timer reschedules itself every second. From 10, the ticks give 9…0, and the text shows
		// 3, 2, 1 and 0. At 0, GameOver is set and one more call lands in the else branch, which
		// hides the text.
		if (!IsLevelCompleted.LevelCompleted && timeLeft > 0)
		{
			timeLeft--;
			if (timeLeft < 4 && timeLeft >= 0)
			{
				TimeText.transform.parent.gameObject.SetActive(true);
				TimeText.text = timeLeft.ToString();
			}
			if (timeLeft == 0)
			{
				IsLevelCompleted.GameOver = true;
			}
			Invoke("Timer", 1f);
		}
		else
		{
			TimeText.transform.parent.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		// FirstPress blocks a second draw coroutine while one is running, and the pointer check
		// keeps clicks on UI from starting a stroke.
		if (Input.GetMouseButton(0) && !FirstPress && !EventSystem.current.IsPointerOverGameObject() && CanDraw)
		{
			if (PlayerPrefs.GetInt("LevelNo", 1) == 1)
			{
				TutorialStuff[0].SetActive(false);
				TutorialStuff[1].SetActive(false);
			}
			FirstPress = true;
			StartCoroutine(draw());
		}
	}

	private IEnumerator draw()
	{
		Pencil.SetActive(true);
		LineRenderer myLine = new GameObject().AddComponent<LineRenderer>();
		myLine.transform.SetParent(transform);
		myLine.startWidth = 0.1f;
		myLine.endWidth = 0.1f;
		myLine.material = new Material(shader);
		myLine.material.color = color;
		List<Vector3> vertices = new List<Vector3>();
		while (Input.GetMouseButton(0))
		{
			if (CanDraw)
			{
				Pencil.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward;
				newVertex = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward * 5f;
				RaycastHit2D hit = Physics2D.Linecast(lastVertex, newVertex);
				// A point is added only if it moved at least vertexPrecision and the segment from
				// the last point hits no collider. Because lastVertex is zero at the start of a
				// stroke, the first point skips the hit test.
				if (Vector3.Distance(lastVertex, newVertex) >= vertexPrecision && (hit.collider == null || lastVertex == Vector3.zero))
				{
					vertices.Add(newVertex);
					myLine.positionCount = vertices.Count;
					myLine.SetPositions(vertices.ToArray());
					lastVertex = newVertex;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		myLine.useWorldSpace = false;
		Pencil.SetActive(false);
		FirstPress = false;
		lastVertex = Vector3.zero;
		newVertex = Vector3.zero;
		if (!usePhysics)
		{
			yield break;
		}
		// The polygon runs forward through every vertex, then back along the same vertices raised
		// by colliderThickness, down to index 1. For example, A,B,C gives A,B,C,C',B', which
		// closes back to A.
		List<Vector2> points = new List<Vector2>();
		for (int i = 0; i < vertices.Count; i++)
		{
			points.Add(new Vector2(vertices[i].x, vertices[i].y));
		}
		for (int j = vertices.Count - 1; j > 0; j--)
		{
			points.Add(new Vector2(vertices[j].x, vertices[j].y + colliderThickness));
		}
		PolygonCollider2D myCollider = myLine.gameObject.AddComponent<PolygonCollider2D>();
		myCollider.points = points.ToArray();
		myCollider.gameObject.AddComponent<Rigidbody2D>();
		// DropCubes is static and is never cleared here, so only the first stroke starts the
		// timer.
		if (!MissionManagement.DropCubes)
		{
			Invoke("Timer", 1f);
			MissionManagement.DropCubes = true;
		}
	}
}
