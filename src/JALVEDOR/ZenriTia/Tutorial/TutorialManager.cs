using System;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.Timers;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Tutorial
{
	/// <summary>
	/// The first-time tutorial's step machine. The steps run in the order of GameTutorial; the
	/// server keeps which are done as the role info's Guide flags, one bit per step (1 &lt;&lt; step).
	/// A step starts on TUTORIAL_START_STEP and ends on TUTORIAL_COMPLETE_STEP, which stores the
	/// new flags and, on the next frame, asks the main menu for the next step (TUTORIAL_CHECK_MAIN_GUIDE);
	/// TUTORIAL_SKIP_ALL marks every step done. HIRE's unit tap queues the starting unit set
	/// (TUTORIAL_QUEUE_STARTING_UNIT_SET); HIRE2 ends once the server has answered it. The server
	/// side is in TutorialManager.Network.cs.
	/// </summary>
	public partial class TutorialManager
	{
		public enum GameTutorial
		{
			NONE,
			TROOPS,
			HIRE,
			HIRE2,
			MISSIONS,
			BASE,
		}

		private const string TUTORIAL_START_STEP = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP";
		private const string TUTORIAL_COMPLETE_STEP = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP";
		private const string TUTORIAL_SKIP_ALL = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL";
		private const string TUTORIAL_PLAYER_DATA_RECEIVED = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED";
		private const string TUTORIAL_CHECK_MAIN_GUIDE = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE";
		private const string TUTORIAL_QUEUE_STARTING_UNIT_SET = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_QUEUE_STARTING_UNIT_SET";
		private const string ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS = "JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS";

		/// <summary>
		/// Info window pages per step, numbered from 1 across all steps (the window shows picture
		/// page - 1). Page n has top text TEXT_PAGE_BASE + 2n and bottom text TEXT_PAGE_BASE + 2n + 1.
		/// HIRE2 has no info window.
		/// </summary>
		private static readonly Dictionary<GameTutorial, int[]> STEP_PAGES = new Dictionary<GameTutorial, int[]>
		{
			{ GameTutorial.TROOPS, new int[] { 1, 2, 3 } },
			{ GameTutorial.HIRE, new int[] { 4, 5 } },
			{ GameTutorial.MISSIONS, new int[] { 6, 7 } },
			{ GameTutorial.BASE, new int[] { 8, 9 } },
		};
		private const int TOTAL_PAGES = 9;
		private const int TEXT_PAGE_BASE = 7000;

		public static TutorialManager Instance { get; set; }

		/// <summary>
		/// Called with true once every step is done (or skipped), with false when the server's flags
		/// show steps still to do.
		/// </summary>
		public Action<bool> TutorialCompletely { get; set; }

		/// <summary>True once the server's flags have arrived.</summary>
		public bool isDataSet { get; set; }

		private int guideFlags;
		private GameTutorial currentStep = GameTutorial.NONE;
		/// <summary>The starting unit set's queue requests the server has not answered yet.</summary>
		private int startingSetAnswersLeft;

		public static void Create()
		{
			if (Instance != null)
			{
				Instance.Clear();
			}
			Instance = new TutorialManager();
		}

		public static bool IsCreated()
		{
			return Instance != null;
		}

		private TutorialManager()
		{
			NotificationCenter.Instance.AddListener<GameTutorial>(TUTORIAL_START_STEP, OnStartStep);
			NotificationCenter.Instance.AddListener<GameTutorial>(TUTORIAL_COMPLETE_STEP, OnCompleteStep);
			NotificationCenter.Instance.AddListener(TUTORIAL_SKIP_ALL, OnSkipAll);
			NotificationCenter.Instance.AddListener<int>(TUTORIAL_QUEUE_STARTING_UNIT_SET, OnQueueStartingUnitSet);
			RegisterServerMessages();
		}

		public void Clear()
		{
			NotificationCenter.Instance.RemoveListener<GameTutorial>(TUTORIAL_START_STEP, OnStartStep);
			NotificationCenter.Instance.RemoveListener<GameTutorial>(TUTORIAL_COMPLETE_STEP, OnCompleteStep);
			NotificationCenter.Instance.RemoveListener(TUTORIAL_SKIP_ALL, OnSkipAll);
			NotificationCenter.Instance.RemoveListener<int>(TUTORIAL_QUEUE_STARTING_UNIT_SET, OnQueueStartingUnitSet);
			UnregisterServerMessages();
			currentStep = GameTutorial.NONE;
			guideFlags = 0;
			isDataSet = false;
		}

		/// <summary>
		/// Takes the server's Guide flags and tells the menu it may check the tutorial.
		/// </summary>
		private void SetGuideFlags(int pFlags)
		{
			guideFlags = pFlags;
			isDataSet = true;
			if (TutorialCompletely != null)
			{
				TutorialCompletely(AreAllStepsCompleted());
			}
			NotificationCenter.Instance.Notify(TUTORIAL_PLAYER_DATA_RECEIVED);
		}

		public bool IsStepCompleted(GameTutorial pStep)
		{
			return pStep == GameTutorial.NONE || (guideFlags & StepFlag(pStep)) != 0;
		}

		/// <summary>A step has started and not yet ended.</summary>
		public bool IsTutorialInProgress()
		{
			return currentStep != GameTutorial.NONE;
		}

		public bool IsTutorialInProgress(GameTutorial pStep)
		{
			return pStep != GameTutorial.NONE && currentStep == pStep;
		}

		public int GetTutorialFirstPageID(GameTutorial pStep)
		{
			int[] pages;
			return STEP_PAGES.TryGetValue(pStep, out pages) ? pages[0] : 0;
		}

		public bool IsEndPage(GameTutorial pStep, int pPageID)
		{
			int[] pages;
			return !STEP_PAGES.TryGetValue(pStep, out pages) || pPageID >= pages[pages.Length - 1];
		}

		public TutorialInfoData GetTutorialPageData(int pPageID)
		{
			return new TutorialInfoData(TEXT_PAGE_BASE + pPageID * 2, TEXT_PAGE_BASE + pPageID * 2 + 1);
		}

		public int GetTotalPagesCount()
		{
			return TOTAL_PAGES;
		}

		private void OnStartStep(GameTutorial pStep)
		{
			currentStep = pStep;
		}

		private void OnCompleteStep(GameTutorial pStep)
		{
			if (pStep == GameTutorial.NONE)
			{
				return;
			}
			guideFlags |= StepFlag(pStep);
			if (currentStep == pStep)
			{
				currentStep = GameTutorial.NONE;
			}
			SendGuideFlags(guideFlags);
			if (AreAllStepsCompleted())
			{
				if (TutorialCompletely != null)
				{
					TutorialCompletely(true);
				}
			}
			else
			{
				// The next step is asked for on the next frame, once every listener has taken this
				// step's end (the skip button hides on it, and would hide the next step's too).
				new Timer(0).Elapsed += OnNextStepTimer;
			}
		}

		private void OnNextStepTimer(Timer pTimer)
		{
			pTimer.Dispose();
			NotificationCenter.Instance.Notify(TUTORIAL_CHECK_MAIN_GUIDE);
		}

		/// <summary>
		/// Queues the tutorial's starting unit set (the one its battle deploys) in the army camp
		/// pArmyCampId, each unit type as one request.
		/// </summary>
		private void OnQueueStartingUnitSet(int pArmyCampId)
		{
			foreach (NewGuideDataItem item in GameData.Instance.NewGuideData.GetNewGuideSoldiers().GetItems())
			{
				startingSetAnswersLeft++;
				NotificationCenter.Instance.Notify<int, int, int>(ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS, pArmyCampId, item.ID, item.Num);
			}
		}

		private void OnSkipAll()
		{
			foreach (GameTutorial step in Enum.GetValues(typeof(GameTutorial)))
			{
				guideFlags |= StepFlag(step);
			}
			currentStep = GameTutorial.NONE;
			SendGuideFlags(guideFlags);
			if (TutorialCompletely != null)
			{
				TutorialCompletely(true);
			}
		}

		private bool AreAllStepsCompleted()
		{
			foreach (GameTutorial step in Enum.GetValues(typeof(GameTutorial)))
			{
				if (!IsStepCompleted(step))
				{
					return false;
				}
			}
			return true;
		}

		private static int StepFlag(GameTutorial pStep)
		{
			return (pStep == GameTutorial.NONE) ? 0 : 1 << (int)pStep;
		}

		partial void RegisterServerMessages();
		partial void UnregisterServerMessages();
		partial void SendGuideFlags(int pFlags);
	}
}
