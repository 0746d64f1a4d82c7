/*
 * WCF callback contract that lets the service push found tips to the client.
 */
using System.ServiceModel;
using System.Collections.Generic;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services
{
	public interface IPAServiceCallback
	{
		/// <summary>
		/// One-way, so the service does not wait for the client to process tips.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void OnShowTips(IEnumerable<FindAdviceResult> tips);
	}
}
