/*
 * Serializable holder classes that group Unity UI references for sections of an about-us screen,
 * so they can be shown and assigned as fields of a component in the Inspector. The classes carry
 * no logic. The newsletter and rate-us blocks extend the generic block class and inherit its root
 * object, button text and three images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.CrossPromotion {
    [Serializable]
    public class CPAboutUSConnectWithPandaBlockVisual {
        public Text privacyPolicyText;
        public Text supportText;
        public Text informationText;
        public Text conectWithPandaTitle;
        public Text conectWithPandaDescription;
        public Transform panelForSocialMediaButtons;
        public GameObject defaultSocialMediaButton;
        /// <summary>
        /// Hidden from the Inspector and created empty rather than null, so code can add entries
        /// without a null check.
        /// </summary>
        [HideInInspector]
        public List<GameObject> socialLinks = new List<GameObject>();
    }

    [Serializable]
    public class CPAbaoutUSLearnMoreAboutZenleTixBlockVisual {
        public Text learnMoreAboutUsTitle;
        public Text learnMoreAboutUsDescription;
        public Text learnMoreAboutUsButtonTxt;
    }

    [Serializable]
    public class CPVisualNewsletterBlock : CPAbaoutUSBlockVisual
    {
        public AboutUsBlockType aboutUsBlockType;
        public Text newsletterTitle;
        public Text newsletterDescription;
    }

    [Serializable]
    public class CPDataRateUsBlock : CPAbaoutUSBlockVisual {
        public Text rateDescription;
        public Text rateUsTitle;
    }


    [Serializable]
    public class CPAbaoutUSFooterVisual {
        public Text footerText;
        public List<Image> footerBGColor;
    }

    /// <summary>
    /// Base for the newsletter and rate-us blocks, which add their own title and description texts.
    /// </summary>
    [Serializable]
    public class CPAbaoutUSBlockVisual {
        public GameObject BlockObject;
        public Text buttonText;
        public Image frontImage;
        public Image buttonColor;
        public Image bgImage;
    }
}
