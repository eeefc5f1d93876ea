/*
 * Static helpers that hand content to NativeShare. ShareImage copies a preloaded sprite into a JPG
 * under persistent storage and shares that file path. ShareQuote and ShareQuoteDirect build a
 * quote card URL from the phrase's unique ID. They keep a "Darken" dialog up while sharing, and in
 * the callback they advance the quote achievements, the saved share count and telemetry.
 * GetSocialPlatform turns the activity string returned by NativeShare into a SocialPlatform value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class SocialShare
{
    /// <summary>
    /// A fixed file name, so each share overwrites the previous image.
    /// </summary>
    private static string sShareImageName = "ShareImage.jpg";

    public static void ShareImage(string i_fileName)
    {
        // The sprite must already be preloaded by AssetBundleManager under this name.
        Sprite sprShare = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(i_fileName);

        //------ Save image to file
        string directoryPath = Application.persistentDataPath + "/Share";

        // Make sure directory exists
        DirectoryInfo dir = Directory.CreateDirectory(directoryPath);
        // CreateDirectory also returns an existing directory, so a repeated share reaches the
        // write below.
        if (!dir.Exists)
        {
            Logger.Log("Directory failed to create", 1, LogTag.Default);
            return;
        }

        // Copies the whole source texture into a new RGB24 texture with no alpha. GetPixels needs
        // the source texture to be readable.
        Texture2D newTex = new Texture2D(sprShare.texture.width, sprShare.texture.height, TextureFormat.RGB24, false);
        newTex.SetPixels(0, 0, sprShare.texture.width, sprShare.texture.height, sprShare.texture.GetPixels());
        newTex.Apply();


        byte[] bytes = newTex.EncodeToJPG();

        string path = directoryPath + "/" + sShareImageName;
        // File.Create truncates any earlier ShareImage.jpg.
        using (FileStream fileStream = File.Create(path))
        {
            using (BinaryWriter writer = new BinaryWriter(fileStream))
            {
                writer.Write(bytes);
            }
        }
        Logger.Log("Save share image Completed @: " + path, 1, LogTag.Default);
        //------
        NativeShare.Instance.Share(string.Empty, path, string.Empty, string.Empty, null);
    }

    private static string GetPrefillTextJson()
    {
        string prefillTextJson = string.Empty;
        // Returns the OtherMediaMessage tuning string as it is.
        prefillTextJson = Game.Instance.Tuning.URL.OtherMediaMessage;
        return prefillTextJson;
    }

    public static void ShareQuote(long quoteId, string source)
    {
        PhraseData phraseData = Game.Instance.Phrases.GetPhraseFromUniqueID(quoteId);

        string prefillTextJson = GetPrefillTextJson();

        string prefillSubject = null;
        // For example, a phrase with UniqueID 42 gives Globals.URL followed by "QuoteCard_42.jpg".
        string prefillUrl = Globals.URL + "QuoteCard_" + phraseData.UniqueID + ".jpg";
        string prefillImage = null;

        // Darken is removed only at the end of the share callback, whatever the outcome, so it
        // stays up until NativeShare calls back.
        DialogManager.Instance.Show("Darken");
        NativeShare.Instance.Share(prefillTextJson, prefillUrl, prefillSubject, prefillImage,
                                        new NativeShare.ShareCallback((success, socialActivity) =>
                                        {
                                            SocialPlatform platform = GetSocialPlatform(socialActivity);

                                            // Pinterest counts as a completed share even when
                                            // success is false.
                                            if (success || platform == SocialPlatform.Pinterest)
                                            {
                                                Debug.Log("---- Achievement update Quotes -----");
                                                // Has no effect after the first share, because
                                                // UnlockAchievement skips completed achievements.
                                                GameCenterManager.Instance.UnlockAchievement("YOUR_QUOTE_SHARER_ACHIEVEMENT_ID");
                                                // Each counted share moves both of these incremental
                                                // achievements forward by one step.
                                                GameCenterManager.Instance.IncrementAndReportProgress("YOUR_QUOTE_DISCIPLE_ACHIEVEMENT_ID");
                                                GameCenterManager.Instance.IncrementAndReportProgress("YOUR_QUOTE_MASTER_ACHIEVEMENT_ID");

                                                // The share count is recorded before telemetry, and
                                                // only in the counted-share branch.
                                                SaveUtils.IncTotalShareCount();
                                                
                                                //telemetry
                                                TelemetryManager.ProcessShareQuote(phraseData, platform, socialActivity, source);
                                            }

                                            DialogManager.Instance.Remove("Darken");
                                        }));
    }

    public static void ShareQuoteDirect(long quoteId, string socialPlatform, string source)
    {
        PhraseData phraseData = Game.Instance.Phrases.GetPhraseFromUniqueID(quoteId);
        
        string prefillUrl = Globals.URL + "QuoteCard_" + phraseData.UniqueID + ".jpg";
        
        string prefillTextJson = GetPrefillTextJson();

        DialogManager.Instance.Show("Darken");

        // Same flow as ShareQuote, but aimed at the named socialPlatform string, with the card URL
        // passed first.
        NativeShare.Instance.ShareDirect(prefillUrl, socialPlatform, prefillTextJson,
                                            new NativeShare.ShareCallback((success, socialActivity) =>
                                            {
                                                SocialPlatform platform = GetSocialPlatform(socialActivity);

                                                if (success || platform == SocialPlatform.Pinterest)
                                                {
                                                    Debug.Log("----- Achievement update Quotes -----");
                                                    GameCenterManager.Instance.UnlockAchievement("YOUR_QUOTE_SHARER_ACHIEVEMENT_ID");
                                                    GameCenterManager.Instance.IncrementAndReportProgress("YOUR_QUOTE_DISCIPLE_ACHIEVEMENT_ID");
                                                    GameCenterManager.Instance.IncrementAndReportProgress("YOUR_QUOTE_MASTER_ACHIEVEMENT_ID");

                                                    SaveUtils.IncTotalShareCount();

                                                    //telemetry
                                                    TelemetryManager.ProcessShareQuote(phraseData, platform, socialActivity, source);
                                                }
                                                DialogManager.Instance.Remove("Darken");
                                            }));
    }

    /// <summary>
    /// Null or whitespace-only input gives Unknown, and any other unmatched text gives Other. The
    /// checks are substring tests in a fixed order, so the first match wins. For example,
    /// "com.twitter.android" gives Twitter, and a string containing both "facebook" and "twitter"
    /// gives Facebook.
    /// </summary>
    private static SocialPlatform GetSocialPlatform(string socialActivity)
    {
        SocialPlatform platform = SocialPlatform.Unknown;
        if (socialActivity == null)
            return platform;

        socialActivity = socialActivity.ToLower();
        if (socialActivity.Contains("facebook"))
        {
            platform = SocialPlatform.Facebook;
        }
        else if (socialActivity.Contains("twitter"))
        {
            platform = SocialPlatform.Twitter;
        }
        else if (socialActivity.Contains("pinterest"))
        {
            platform = SocialPlatform.Pinterest;
        }
        else if (socialActivity.Contains("instagram"))
        {
            platform = SocialPlatform.Instagram;
        }
        else if (!string.IsNullOrEmpty(socialActivity.Trim()))
        {
            platform = SocialPlatform.Other;
        }
        return platform;
    }
}
