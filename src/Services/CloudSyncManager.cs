/*
 * A Unity component with no fields or methods.
 */
using Puzzles;
using Storage;
using UnityEngine;
using Utilities;

namespace Services
{
	public class CloudSyncManager : MonoBehaviour
	{
	}
}
