/*
 * Collects the warnings and errors from building an import spec. Success needs both lists non-null
 * and empty, so warnings alone count as failure.
 */
namespace EVVIVO.ObleTro.Deployment
{
	#region Using Directives

	using System.Collections.Generic;

	using VimApi;

	#endregion

	public class ResultMessages
	{
		public List<LocalizedMethodFault> Warnings { get; set; }

		public List<LocalizedMethodFault> Errors { get; set; }

		public bool Succeded
		{
			get
			{
				return this.Errors.Count == 0 && this.Warnings.Count == 0;
			}
		}
	}
}
