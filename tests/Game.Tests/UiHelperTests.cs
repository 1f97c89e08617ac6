/*
 * Tests small UI helpers. A button group reselector moves selection to a neighbouring active row
 * after the selected one is hidden, downwards or upwards depending on IncrementDown. The deep link
 * manager opens outside links, which Application.OpenedURLs records, and a UI trigger sets
 * parameters on the animator tagged as the UI root. The mask scrambler hides its image, mask and
 * slant children until enabled. While on, it swaps in trimmed frames of the sprite's region and
 * slants the children, with a mirrored child slanted the opposite way, and it resets them when
 * disabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Small UI helpers.
public class UiHelperTests : GameTest
{
	/// <summary>
	/// Creates count buttons named Row0, Row1 and so on, parents them to the group without keeping
	/// world position, and makes the group its own button parent, so child order is row order.
	/// </summary>
	static Button[] Rows(ButtonGroupReselector group, int count)
	{
		group.ButtonGroupParent = group.transform;
		return Enumerable.Range(0, count).Select(i => new GameObject("Row" + i, typeof(Button)).GetComponent<Button>())
			.Select(b => { b.transform.SetParent(group.transform, false); return b; }).ToArray();
	}

	[Fact]
	public void AfterARowGoesTheReselectorSelectsTheNextRemainingOne()
	{
		Scene.Add<EventSystem>("EventSystem");
		var group = Scene.Add<ButtonGroupReselector>("Missions");
		Button[] rows = Rows(group, 3);
		Scene.Load();

		// Row 1 is marked as last selected and then hidden, so the reselector must look past it.
		group.SetLastSelectedChild(rows[1].transform);
		rows[1].gameObject.SetActive(false);
		group.ReselectNextMessage();
		Run(0.02f);

		// Going down from row 1 lands on row 2, and the hidden row no longer counts as a valid
		// child.
		Assert.Same(rows[2].gameObject, EventSystem.current.currentSelectedGameObject);
		Assert.False(group.ValidChild);
	}

	[Fact]
	public void UpwardsTheRowBeforeIsTakenAndALoneRowIsNotReselected()
	{
		Scene.Add<EventSystem>("EventSystem");
		var group = Scene.Add<ButtonGroupReselector>("Missions");
		// Off means the search goes upwards, to the row before.
		group.IncrementDown = false;
		Button[] rows = Rows(group, 3);
		Scene.Load();

		group.SetLastSelectedChild(rows[2].transform);
		rows[2].gameObject.SetActive(false);
		group.ReselectNextMessage();
		Run(0.02f);
		Assert.Same(rows[1].gameObject, EventSystem.current.currentSelectedGameObject);

		// Only row 0 is still active, and even as the last selected row it is not a valid child,
		// so there is nowhere to move.
		rows[1].gameObject.SetActive(false);
		group.IncrementDown = true;
		group.SetLastSelectedChild(rows[0].transform);
		Assert.False(group.ValidChild);
	}

	[Fact]
	public void ADeepLinkOpensItsUrlUnlessItIsTheGamesOwn()
	{
		// The record is cleared so only this test's openings are compared.
		Application.OpenedURLs.Clear();
		DeepLinkManager.Instance.OpenDeepLink("https://news.example/update");
		DeepLinkManager.Instance.OpenDeepLink("fr://store");
		DeepLinkManager.Instance.OpenDeepLink("");

		// Only the web link is opened; the game's own scheme and the empty string are both
		// ignored.
		Assert.Equal(new[] { "https://news.example/update" }, Application.OpenedURLs);
	}

	[Fact]
	public void AUiTriggerSetsTheUiRootsAnimator()
	{
		var root = Scene.Add<Animator>("UI");
		// The trigger reaches the root animator through this tag.
		root.gameObject.tag = "UIRoot";
		var trigger = Scene.Add<UIControllerTrigger>("StoreButton");
		Scene.Load();

		trigger.SetTrigger("Next");
		trigger.SetBoolTrue("Paused");
		trigger.SetBoolFalse("Paused");

		// True and then false on the same bool leaves it false, so the calls take effect in order.
		Assert.True(root.GetBool("Next"));
		Assert.False(root.GetBool("Paused"));
	}

	[Fact]
	public void TheMaskScramblerSwapsTrimmedFramesAndSlantsOnlyWhileOn()
	{
		var mask = Scene.Add("Mask", typeof(Image), typeof(Mask), typeof(UIMaskScrambler));
		var image = mask.GetComponent<Image>();
		// A sprite of a sheet: its frames are cut from its own region of the texture.
		image.sprite = Sprite.Create(new Texture2D(400, 400), new Rect(200f, 100f, 100f, 100f), new Vector2(0.5f, 0.5f));
		var slant = Scene.Add<UISlantScrambler>("Slant", mask.transform);
		var mirrored = Scene.Add<UISlantScrambler>("Mirrored", mask.transform);
		mirrored.transform.localScale = new Vector3(-1f, 1f, 1f);
		var scrambler = mask.GetComponent<UIMaskScrambler>();
		Scene.Load();
		Run(0.02f);
		// After one frame and before Enable, the image, mask and slant child are all switched off.
		Assert.False(image.enabled || mask.GetComponent<Mask>().enabled || slant.enabled);
		Sprite original = image.sprite;

		scrambler.Enable();
		Run(0.1f);
		Rect frame = image.sprite.rect;
		Assert.NotSame(original, image.sprite);
		// The frame stays inside the sprite's region from 200 to 300 across and from 100 to 200
		// up, with at most 30 trimmed on each side, so it is between 40 and 100 wide.
		Assert.True(frame.xMin >= 200f && frame.xMin <= 230f && frame.xMax >= 270f && frame.xMax <= 300f);
		Assert.True(frame.yMin >= 100f && frame.yMin <= 130f && frame.yMax >= 170f && frame.yMax <= 200f);
		Assert.InRange(slant.Slant, -0.01f, 0.01f);
		// The child mirrored by a scale of -1 on x gets the negated slant.
		Assert.Equal(-slant.Slant, mirrored.Slant);

		scrambler.Disable();
		// Disable resets the slant to zero at once, without a frame passing.
		Assert.Equal(0f, slant.Slant);
		Assert.False(image.enabled || slant.enabled);
	}

	[Fact]
	public void AMaskScramblerEnabledBeforeItStartsStaysOn()
	{
		var mask = Scene.Add("Mask", typeof(Image), typeof(Mask), typeof(UIMaskScrambler));
		var image = mask.GetComponent<Image>();
		image.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
		Scene.Load();

		// Enable is called after Load but before any frame runs, and the image and mask must still
		// be on after 0.1 s.
		mask.GetComponent<UIMaskScrambler>().Enable();
		Run(0.1f);
		Assert.True(image.enabled && mask.GetComponent<Mask>().enabled);
	}
}
