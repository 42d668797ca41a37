/*
 * Checks the framework components one at a time, each in a scene rebuilt by Session.FreshApp in
 * the constructor. SceneBuilder.Add creates each component, and SceneBuilder.Set and
 * SceneBuilder.Get write and read its private serialized fields by name. Time-driven components
 * are advanced with Engine.Run. Managers are reached through their static Instance, so every test
 * uses process-wide state, and the assembly attribute turns off parallel test runs so one test
 * cannot reset another's scene.
 */
using System.Collections.Generic;
using System.Linq;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The framework jobs: popups, transitions, tweens, pools, localization, data lists, formatting.</summary>
    public class FrameworkTests
    {
        public FrameworkTests()
        {
            Session.FreshApp();
        }

        /// <summary>
        /// Builds an instance of a non-public nested entry type found by name through reflection.
        /// The field arguments alternate a field name and its value, as in PopupKey, INFO, Popup,
        /// window.
        /// </summary>
        private static object Entry(System.Type owner, string nested, params object[] fields)
        {
            return SceneBuilder.Entry(owner.GetNestedType(nested, System.Reflection.BindingFlags.NonPublic), fields);
        }

        [Fact]
        public void PopupShownByKeyReportsItsButtonAction()
        {
            ModalPopup popup = SceneBuilder.Add<ModalPopup>("InfoPopup", active: false);
            SceneBuilder.Add<PopupWindowManager>("PopupWindowManager", setup: m => SceneBuilder.Set(m, "_PopupWindows",
                new[] { Entry(typeof(PopupWindowManager), "PopupWindowEntry", "PopupKey", "INFO", "Popup", popup.GetComponent<PopupWindow>()) }));
            string key = null, json = null;

            var popupParams = new ModalPopup.PopupParams { Title = "Hello", Content = "World", ButtonLabel1 = "OK" };
            PopupWindowManager.Instance.ShowPopup("INFO", JsonUtility.ToJson(popupParams), (k, j) => { key = k; json = j; });
            // Asking for an unregistered key must neither throw nor disturb the INFO popup checked
            // below.
            PopupWindowManager.Instance.ShowPopup("UNKNOWN", "{}");

            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Hello", SceneBuilder.Get<TMPro.TextMeshProUGUI>(popup, "_Title").text);
            Assert.True(SceneBuilder.Get<GameObject>(popup, "_ButtonContainer1").activeSelf);
            // Only ButtonLabel1 is set, so only the first button container is active.
            Assert.False(SceneBuilder.Get<GameObject>(popup, "_ButtonContainer2").activeSelf);

            // Pressing OK hands the popup key and a PopupEventData JSON to the callback given to
            // ShowPopup, then hides the popup.
            popup.OnPopupAction("OK");

            Assert.Equal("INFO", key);
            Assert.Equal(ModalPopup.Actions.OK, JsonUtility.FromJson<ModalPopup.PopupEventData>(json).Action);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void FaderTransitionShowsAndHidesOnTheFrameClock()
        {
            FaderTransition fader = SceneBuilder.Add<FaderTransition>("Fader", active: false, setup: f =>
            {
                TweenAlphaImage tweener = SceneBuilder.Get<TweenAlphaImage>(f, "_FaderTweener");
                tweener.FromAlpha = 0f;
                // With auto start off, the tweener does not run on its own but waits for
                // ShowTransition. FromAlpha 0 makes the fade begin fully transparent.
                tweener._AutoStart = false;
                SceneBuilder.Set(f, "_FaderImage", tweener.GetComponent<Image>());
            });
            SceneBuilder.Add<TransitionManager>("TransitionManager", setup: m => SceneBuilder.Set(m, "_TransitionWindows",
                new[] { Entry(typeof(TransitionManager), "TransitionEntry", "TransitionKey", "FADER", "Transition", fader.GetComponent<TransitionWindow>()) }));
            Image image = SceneBuilder.Get<Image>(fader, "_FaderImage");
            var actions = new List<string>();

            TransitionManager.Instance.ShowTransition("FADER", true, string.Empty, (k, j) => actions.Add(k + ":" + j));
            Engine.Run(0.2f);
            // After 0.2 s the alpha lies strictly between 0 and 1 and no callback has fired. After
            // 0.7 s in total, the alpha is 1 and the callback has fired exactly once.
            Assert.True(image.color.a > 0f && image.color.a < 1f);
            Assert.Empty(actions);
            Engine.Run(0.5f);

            Assert.Equal(1f, image.color.a);
            Assert.Single(actions);
            // The action reaches the callback as its integer value inside the JSON string.
            Assert.Contains("\"Action\":" + (int)FaderTransition.Actions.FADE_OUT, actions[0]);
            Assert.True(fader.gameObject.activeSelf);

            TransitionManager.Instance.HideTransition("FADER", true);
            Engine.Run(0.7f);

            // Hiding fades the alpha back to 0 within 0.7 s and then deactivates the fader object.
            Assert.Equal(0f, image.color.a);
            Assert.False(fader.gameObject.activeSelf);
        }

        [Fact]
        public void AnimatedCounterTweensToItsEndValue()
        {
            AnimatedTextPro counter = SceneBuilder.Add<AnimatedTextPro>("ChipsCounter");
            TweenValueTextPro tweener = SceneBuilder.Get<TweenValueTextPro>(counter, "_TextTweener");
            TMPro.TextMeshProUGUI text = SceneBuilder.Get<TMPro.TextMeshProUGUI>(tweener, "_TextValue");
            // With a 1 s duration, the text at 0.5 s is still short of the end value. At 1.1 s it
            // reads 2,500, with a thousands separator.
            tweener._Duration = 1f;

            counter.UpdateValue(1000f, 2500f);
            Engine.Run(0.5f);
            string midway = text.text;
            Engine.Run(0.6f);

            Assert.NotEqual("2,500", midway);
            Assert.Equal("2,500", text.text);

            // With the third argument false, the value is written at once, so no Engine.Run is
            // needed before the check.
            counter.UpdateValue(2500f, 900f, false);
            Assert.Equal("900", SceneBuilder.Get<TMPro.TextMeshProUGUI>(counter, "_TextValue").text);
        }

        [Fact]
        public void PooledObjectIsSpawnedByKeyAndReusedAfterRecycle()
        {
            SceneBuilder.Add<ObjectPoolManager>("ObjectPoolManager");
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            PoolableObject prefab = SceneBuilder.Add<PoolableObject>("Chip", prefabs.transform);
            SceneBuilder.Add<ObjectPool>("ChipPool", setup: p =>
            {
                SceneBuilder.Set(p, "_PoolKey", "CHIP");
                SceneBuilder.Set(p, "_Prefab", prefab);
            });

            GameObject first = ObjectPoolManager.Instance.Spawn("CHIP", new Vector3(1, 2, 0));
            GameObject second = ObjectPoolManager.Instance.Spawn("CHIP", Vector3.zero);
            Assert.NotSame(first, second);
            Assert.Equal(new Vector3(1, 2, 0), first.transform.localPosition);

            // Destroy deactivates a pooled object but keeps it in the pool. The next Spawn reuses
            // that same object, so the pool still holds 2.
            ObjectPoolManager.Instance.Destroy(first);
            Assert.False(first.activeSelf);
            GameObject third = ObjectPoolManager.Instance.Spawn("CHIP", Vector3.one);

            Assert.Same(first, third);
            Assert.True(third.activeSelf);
            Assert.Equal(2, ObjectPoolManager.Instance.GetPooledObjects("CHIP").Count);
            Assert.Null(ObjectPoolManager.Instance.Spawn("NO_SUCH_POOL", Vector3.zero));
        }

        [Fact]
        public void LocalizedStringIsLookedUpPerLocale()
        {
            string xml = "<Strings><Content textKey=\"WELCOME\"><US>Welcome</US><PH>Maligayang Pagdating</PH></Content>"
                + "<Content textKey=\"EXPIRED\"><US>Expired</US></Content></Strings>";
            LocalizationManager localization = SceneBuilder.Add<LocalizationManager>("LocalizationManager",
                setup: l => SceneBuilder.Set(l, "_ContentFile", new TextAsset(xml)));

            // Content must be loaded before any lookup. The locale starts at US, as the first
            // assertion shows.
            localization.LoadContent();
            Assert.Equal("Welcome", localization.GetLocalizedString("WELCOME"));
            localization.SetLocale(LocalizationManager.LanguageCodes.PH);
            Assert.Equal("Maligayang Pagdating", localization.GetLocalizedString("WELCOME"));
            // EXPIRED has no PH text, so the lookup yields an empty string rather than falling
            // back to the US text.
            Assert.Equal(string.Empty, localization.GetLocalizedString("EXPIRED"));
        }

        [Fact]
        public void DataManagerListsAreSortedByKey()
        {
            var data = new DataManager<int, string>();
            data.PutData(3, "three");
            data.PutData(1, "one");
            data.PutData(2, "two");
            // Putting key 2 again replaces its value. Removing key 9, which was never put, changes
            // nothing and does not throw.
            data.PutData(2, "TWO");
            data.RemoveData(9);

            // Lists follow key order, not insertion order: ascending by default and reversed with
            // SORT_DESC.
            Assert.Equal(new[] { "one", "TWO", "three" }, data.GetDataList().ToArray());
            Assert.Equal(new[] { "three", "TWO", "one" }, data.GetDataList(DataManager<int, string>.SORT_DESC).ToArray());
            Assert.Equal(new[] { 3, 2, 1 }, data.GetKeyList(DataManager<int, string>.SORT_DESC));
            Assert.Null(data.GetData(9));
        }

        [Fact]
        public void ScreensFormatTimesAndAmounts()
        {
            // 90061 s = 86400 + 3600 + 60 + 1, that is 1 day, 1 hour, 1 minute and 1 second. Once
            // days appear, only days and hours are shown.
            Assert.Equal("1D 1H", DateTimeUtils.FormatRemainingTime(90061));
            Assert.Equal("1H 2M 5S", DateTimeUtils.FormatRemainingTime(3725));
            // A negative count is formatted by its magnitude: 125 s is 2 minutes 5 seconds, and
            // the zero hours are dropped.
            Assert.Equal("2M 5S", DateTimeUtils.FormatRemainingTime(-125));
            Assert.Equal("9S", DateTimeUtils.FormatRemainingTime(9));
            // Two hours apart, measured in MINUTES, gives 120.
            Assert.Equal(120, DateTimeUtils.GetTimeDiff(new System.DateTime(2024, 1, 1, 10, 0, 0), new System.DateTime(2024, 1, 1, 12, 0, 0), DateTimeUtils.TimeIntervals.MINUTES));

            // 1234567 shortens to millions with two decimals, and 100000 shortens to 100K.
            Assert.Equal("1.23M", StringUtils.ShortHandValue(1234567));
            Assert.Equal("100K", StringUtils.ShortHandValue(100000));
            // 99999 is below the default shorthand point, so it only gets thousands separators.
            Assert.Equal("99,999", StringUtils.ShortHandValue(99999));
            // With both flags set, 1500 is shortened even though it is under 100,000.
            Assert.Equal("1.5K", StringUtils.ShortHandValue(1500, true, true));
            Assert.Equal("$1,500", StringUtils.IntToCurrency(1500));
            // Zero gives an empty string, not a $0 amount.
            Assert.Equal(string.Empty, StringUtils.IntToCurrency(0));
            Assert.Equal("007", StringUtils.NormalizeDigits(7, 3));
        }
    }
}
