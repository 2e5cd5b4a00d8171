using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The small components, attached as a scene attaches them, run by the host's frames.
public class ComponentTests : GameTest
{
    [Fact]
    public void InterlockEnableAndDisableFollowsItsObject()
    {
        GameObject a = null, b = null, holder = null;
        LoadScene("Interlock", () =>
        {
            a = UnityHost.SceneObject("A"); b = UnityHost.SceneObject("B");
            holder = UnityHost.SceneObject("Holder", typeof(InterlockEnableAndDisable));
            holder.GetComponent<InterlockEnableAndDisable>().obj = new[] { a, b };
            a.SetActive(false); b.SetActive(false);
        });
        Assert.True(a.activeSelf && b.activeSelf);
        holder.SetActive(false);
        Assert.False(a.activeSelf || b.activeSelf);
        holder.SetActive(true);
        Assert.True(a.activeSelf && b.activeSelf);
    }

    [Fact]
    public void AutoDisableTurnsOffAfterItsTime()
    {
        Application.targetFrameRate = 60;
        GameObject go = null;
        LoadScene("AutoDisable", () =>
        {
            go = UnityHost.SceneObject("Balloon", typeof(AutoDisable));
            AutoDisable d = go.GetComponent<AutoDisable>();
            d.noStartDisable = true;
            d.time = 500;
        });
        UnityHost.Frames(25);
        Assert.True(go.activeSelf);
        UnityHost.Frames(10);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void ObjectActiveShowsEachObjectAfterItsDelay()
    {
        GameObject first = null, second = null, holder = null;
        LoadScene("ObjectActive", () =>
        {
            first = UnityHost.SceneObject("First"); second = UnityHost.SceneObject("Second");
            holder = UnityHost.SceneObject("Holder", typeof(ObjectActive));
            ObjectActive oa = holder.GetComponent<ObjectActive>();
            typeof(ObjectActive).GetField("obj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(oa, new[] { first, second });
            typeof(ObjectActive).GetField("delayframe", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(oa, new[] { 0, 10 });
            oa.endDisable = true;
        });
        Assert.True(first.activeSelf);
        Assert.False(second.activeSelf);
        UnityHost.Frames(10);
        Assert.True(second.activeSelf);
        Assert.False(holder.GetComponent<ObjectActive>().enabled);
    }

    [Fact]
    public void ImageResetOnEnableRestoresItsSprite()
    {
        GameObject go = null;
        LoadScene("ImageReset", () => go = UnityHost.SceneObject("Icon", typeof(ImageResetOnEnable)));
        Image image = go.GetComponent<Image>();
        Sprite original = image.sprite;
        Assert.NotNull(original);
        image.sprite = null;
        go.SetActive(false);
        go.SetActive(true);
        Assert.Same(original, image.sprite);
    }

    [Fact]
    public void AwakeChangeSceneActiveMakesItsSceneActive()
    {
        UnityHost.RegisterScene("Overlay", () => UnityHost.SceneObject("Switch", typeof(AwakeChangeSceneActive)).GetComponent<AwakeChangeSceneActive>().name = "Overlay");
        LoadScene("Base", () => UnityHost.SceneObject("Background"));
        SceneManager.LoadScene("Overlay", LoadSceneMode.Additive);
        UnityHost.Frames(2);
        Assert.Equal("Overlay", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Background"));
    }

    [Fact]
    public void ChangeSceneLeavesTheOldSceneButKeepsDontDestroyOnLoadObjects()
    {
        UnityHost.RegisterScene("CharaList", () => UnityHost.SceneObject("List"));
        GameObject kept = null;
        LoadScene("Boot", () =>
        {
            UnityHost.SceneObject("Logo");
            kept = UnityHost.SceneObject("Header");
            Object.DontDestroyOnLoad(kept);
            UnityHost.SceneObject("Changer", typeof(ChangeScene));
        });
        UnityHost.Frame();
        Assert.Equal("CharaList", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Logo"));
        Assert.NotNull(GameObject.Find("List"));
        Assert.True(kept);
    }
}
