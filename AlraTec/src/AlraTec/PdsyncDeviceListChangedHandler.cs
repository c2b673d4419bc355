/*
 * Declares a callback type that receives a list of PdsyncDeviceEntry items.
 */
using System.Collections.Generic;

namespace AlraTec
{
	internal delegate void PdsyncDeviceListChangedHandler(IList<PdsyncDeviceEntry> list);
}
