using System;
using System.Windows.Forms;
using Environment;

namespace Logic
{
	/// <summary>
	/// Control LogicState
	/// </summary>
    
	public class LogicStateControl
	{
		#region MemberVariables
		/// <summary>
		/// Static instance
		/// </summary>
		static LogicStateControl logicStateControl = null;
		/// <summary>
		/// Logic state member instance
		/// </summary>
		LogicStateBase currentState = null;
		LogicStateBase logicStateCnCGenerals = null;
		LogicStateBase logicStateUnrealTournament = null;
		LogicStateBase logicStateBattlefield = null;
		#endregion

		#region StaticProperty

		/// <summary>
		/// Instance property 
		/// </summary>
		public static LogicStateControl Instance
		{
			get
			{
				// Created on first access, and that first access also loads the config file.
				if (logicStateControl == null)
				{
					logicStateControl = new LogicStateControl();
				}
				return logicStateControl;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor, initialize all states
		/// </summary>
		LogicStateControl()
		{
			try
			{
				// A settings load failure is only shown as a warning, and construction continues
				// with whatever the settings already hold.
				Settings.Instance.LoadSettings("modtoaster.cfg");
			}

			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error in config file/nState Control", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			// A state is built for each game; the CnCGenerals state is the starting state.
			logicStateCnCGenerals = new CnCGeneralsState();
			logicStateUnrealTournament = new UnrealTournamentState();
			logicStateBattlefield = new BattlefieldState();
			currentState = logicStateCnCGenerals;
		}
		#endregion


		/// <summary>
		/// Add event to state chane
		/// </summary>
		/// <param name="state"></param>
		void SetStateEvents(LogicStateBase state)
		{

		}

		#region Properties
		/// <summary>
		/// Get/Set  of the game/state
		/// </summary>
		public GamesEnum CurrentLogicState
		{
			// The game is reported by whichever state object is current.
			get { return currentState.Game; }
			set
			{
				// Values not listed below leave the current state unchanged.
				switch (value)
				{
					case GamesEnum.CnCGenerals:
						currentState = logicStateCnCGenerals;
						break;
					case GamesEnum.UnrealTournament:
						currentState = logicStateUnrealTournament;
						break;
					case GamesEnum.Battlefield:
						currentState = logicStateBattlefield;
						break;
				}
			}
		}

		/// <summary>
		/// Get the state , it allows to change the state in a transparent way to the applications
		/// </summary>
		public LogicStateBase State
		{
			get { return currentState; }
		}
		#endregion

	} //End of class
} //End of namespace
