/*
 * Gives each account-panel page a fixed integer id and a display name through an abstract base,
 * with three page classes that return ids 1, 0 and 2. Each page binds its widget fields in a
 * private InitUI by looking up child paths under its own transform. The pages' Awake, Start and
 * Update bodies are empty, so every behaviour beyond id and name depends on InitUI having run.
 */
using UnityEngine.UI;
using UnityEngine;


namespace UI
{
    /// <summary>
    /// A subclass must supply a constant id and a name, which can then be read without knowing the
    /// concrete page type.
    /// </summary>
    public abstract class UIAccountBase : MonoBehaviour
    {
        /// <summary>
        /// The shown pages use 0, 1 and 2, each value used once.
        /// </summary>
        public abstract int id { get; }

        public abstract string GetName();
    }

    public class UIAccountBaseBattle : UIAccountBase
    {
        Button AvatarButton;//头像

        InputField NameInputField;//昵称

        Toggle BoyToggle;//男
        Toggle GirlToggle;//女

        GameObject ChooseAvatarPanel;

        /// <summary>
        /// Fixed value 1 for this page, distinct from the other two pages.
        /// </summary>
        public override int id { get { return 1; } }

        public override string GetName()
        {
            return "对战";
        }

        void Awake()
        {
        }

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// Paths are relative to this page; Find returns null for a missing child, so GetComponent
        /// on it throws a NullReferenceException.
        /// </summary>
        void InitUI()
        {
            AvatarButton = transform.Find("Avatar").GetComponent<Button>();
            NameInputField = transform.Find("NameInputField").GetComponent<InputField>();
            BoyToggle = transform.Find("SexToggleGroup/BoyToggle").GetComponent<Toggle>();
            GirlToggle = transform.Find("SexToggleGroup/GirlToggle").GetComponent<Toggle>();
            ChooseAvatarPanel = transform.Find("ChooseAvatarPanel").gameObject;
        }
    }

    public class UIAccountBaseMileage : UIAccountBase
    {
        Text TotalPointsText;
        Text PointsRankText;
        Text WinsText;
        Text PlayTimeText;
        Text ProgramCountText;

        /// <summary>
        /// Fixed value 0 for this page.
        /// </summary>
        public override int id { get { return 0; } }

        public override string GetName()
        {
            return "我的里程";
        }

        void Awake()
        {
           
        }

        void Start()
        {

        }


        void Update()
        {

        }

        /// <summary>
        /// Each row is expected as a child named after the stat, holding a ContentText Text, for
        /// example TotalPoints/ContentText.
        /// </summary>
        void InitUI()
        {
            TotalPointsText = transform.Find("TotalPoints/ContentText").GetComponent<Text>();
            PointsRankText = transform.Find("PointsRank/ContentText").GetComponent<Text>();
            WinsText = transform.Find("Wins/ContentText").GetComponent<Text>();
            PlayTimeText = transform.Find("PlayTime/ContentText").GetComponent<Text>();
            ProgramCountText = transform.Find("ProgramCount/ContentText").GetComponent<Text>();
        }
    }

    public class UIAccountBasePrograme : UIAccountBase
    {
       
        Text TotalPointsText;
        Text PointsRankText;
        Text WinsText;
        Text PlayTimeText;
        Text ProgramCountText;

        /// <summary>
        /// Fixed value 2 for this page.
        /// </summary>
        public override int id { get { return 2; } }

        public override string GetName()
        {
            return "程序";
        }

        void Awake()
        {
            
        }

        void Start()
        {

        }


        void Update()
        {

        }

        /// <summary>
        /// Looks up the same five child paths as the mileage page, so both prefabs need that
        /// layout.
        /// </summary>
        void InitUI()
        {
            TotalPointsText = transform.Find("TotalPoints/ContentText").GetComponent<Text>();
            PointsRankText = transform.Find("PointsRank/ContentText").GetComponent<Text>();
            WinsText = transform.Find("Wins/ContentText").GetComponent<Text>();
            PlayTimeText = transform.Find("PlayTime/ContentText").GetComponent<Text>();
            ProgramCountText = transform.Find("ProgramCount/ContentText").GetComponent<Text>();
        }
    }
}
