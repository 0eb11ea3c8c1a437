/*
 * A Unity component with no fields or methods.
 */
using UnityEngine;
using Puzzles;
using Utilities;

namespace Services
{
	public class KongregateManager : MonoBehaviour
	{
	}
}
