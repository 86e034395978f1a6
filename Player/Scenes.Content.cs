using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The Content part of the start's prefab table: welcome back, one clear, notices, targeted offers, cross promotion, review.
public static partial class Scenes
{
    static void AddContent()
    {
        // welcome back: the gift popup's face; the comeback's three day boxes with the next day's seven rewards; the
        // opening box (five rewards, or seven) with its animator
        Prefab("Popup_WelcomBack", "UIWelcomebackPopup");
        Prefab("Popup_WelcomeBack_D7", "UIWelcomeback7DaysPopup");
        Length("UIWelcomeback7DaysPopup.listImgTxtPair", 7);
        Length("UIWelcomeback7DaysPopup.listRewardBox", 3);
        Prefab("Popup_WelcomeBack_Box", "UIWelcomeback7DaysBox");
        Prefab("FX_WelcomeBoxOpenA", "FXWelcomebackRewardBox", "Animator");
        PrefabSetup("FX_WelcomeBoxOpenA", go => RewardPairs(go.GetComponent<FXWelcomebackRewardBox>(), 5));
        Prefab("FX_WelcomeBoxOpenB", "FXWelcomebackRewardBox", "Animator");
        PrefabSetup("FX_WelcomeBoxOpenB", go => RewardPairs(go.GetComponent<FXWelcomebackRewardBox>(), 7));

        // one clear: three steps of up to three boosters each, the gauge's stops and its curve
        Length("UIOneClearPopup.stepSlots", 3);
        Length("UIOneClearSlot.rewardItems", 3);
        PrefabSetup("OneClearPopup", go =>
        {
            var popup = go.GetComponent<OneClearPopup>();
            SetContentField(popup, "aryStepSliderValues", new[] { 0f, 0.33f, 0.66f, 1f });
            SetContentField(ContentField(popup, "ui"), "curveSlider", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            // the reward items lie deeper than the placeholders reach
            foreach (UIOneClearRewardItem item in go.GetComponentsInChildren<UIOneClearRewardItem>(true))
                FillEmptyReferences(item);
        });

        // notices: three reward slots; targeted offer: five package items; review: five stars
        Length("UINoticePopup.listSlots", 3);
        Length("UIOptimovePopup.listPackageImgText", 5);
        Length("ReviewPopup.listStarts", 5);
        // the rate button shows once a star is chosen
        PrefabSetup("ReviewPopup", go => go.GetComponent<ReviewPopup>().buttonRate.gameObject.SetActive(false));
    }

    // The rewards of a welcome back box (ImageTextPair is plain data the prefab holds): icon, count, lock and its level.
    static void RewardPairs(FXWelcomebackRewardBox box, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Transform pair = Child(box.transform, "Reward" + (i + 1));
            box.listImgTxtPair.Add(new ImageTextPair
            {
                imgIcon = Child(pair, "imgIcon").gameObject.AddComponent<Image>(),
                txtCount = Child(pair, "txtCount").gameObject.AddComponent<Text>(),
                goLockIcon = Child(pair, "goLockIcon").gameObject,
                txtUnlockLV = Child(pair, "txtUnlockLV").gameObject.AddComponent<Text>(),
            });
        }
    }

    // Each serialized component reference still empty gets a child of its name with that component.
    static void FillEmptyReferences(Component owner)
    {
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(owner) == null)
                field.SetValue(owner, Child(owner.transform, field.Name).gameObject.AddComponent(field.FieldType));
    }

    static object ContentField(object owner, string field)
    {
        return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    static void SetContentField(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }
}
