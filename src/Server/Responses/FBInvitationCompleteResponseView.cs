/*
 * Event arguments for a completed invitation: the invitation from LastFBInvitationResponseView
 * plus the current hint and invitation counts, all set only through the constructor.
 */
using System;
using UnityEngine;

namespace Server.Responses
{
	public class FBInvitationCompleteResponseView : EventArgs
	{
		public int CurrentHintCount { get; private set; }
		public int CurrentFBInvitationCount { get; private set; }
		public LastFBInvitationResponseView.Invitation Invitation { get; private set; }
		

		public FBInvitationCompleteResponseView(LastFBInvitationResponseView.Invitation invitation,
			int currentHintCount, int currentFbInvitationCount)
		{
			Invitation = invitation;
			CurrentHintCount = currentHintCount;
			CurrentFBInvitationCount = currentFbInvitationCount;
		}
	}
}
