using UnityEngine;
using FC.UI;

namespace FC.State
{
	/// <summary>
	/// Static state showing a full-screen background whose image comes from the enter data.
	/// </summary>
	public class GameStateBackground : GameState
	{
		public const string StateName = "Background";

		/// <summary>
		/// Enter data for the home background: the common background image the other screens show.
		/// </summary>
		public const string BackgroundHomeData = "Art/Common/background/common_bg";
		
		public override string id {
			get { return StateName; }
		}
		
		public override bool IsStatic {
			get { return true; }
		}

		public override void Initialize ()
		{

		}
		
		protected override void OnEnter (object data)
		{
			var screen = CreateScreen("background");
			var node = screen.GetUINode("ID_BackGround");
			// data must not be null; its ToString result is the value given to the background
			// node.
			node.SetData(data.ToString());
			PushScreen(screen);
		}
		
		protected override void OnLeave()
		{
			ClearScreenGroup(UIScreenIndex.Background);
		}

	}
}
