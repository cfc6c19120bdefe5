// Stand-in for TwitterKit's TwitterSession, the signed-in Twitter user that the TwitterKit
// fragment in src/TwitterKit names. The game offers no Twitter sign-in, so no session is made.
using System;

namespace TwitterKit.Unity
{
	public class TwitterSession
	{
	}
}
