/*
 * A concrete page that uses the shared base page behaviour unchanged.
 */
using UnityEngine;

	public class Page : PageAbstract
	{
	}
