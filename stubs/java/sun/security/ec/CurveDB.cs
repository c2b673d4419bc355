// Stand-in for the JDK's sun.security.ec.CurveDB and NamedCurve: the named curves .NET knows (ECCurve.NamedCurves), with their OIDs
namespace sun.security.ec
{
	public sealed class NamedCurve : java.lang.Object
	{
		private readonly string name, oid;

		internal NamedCurve(string name, string oid)
		{
			this.name = name;
			this.oid = oid;
		}

		// As in the JDK: the standard name, then any other names in brackets.
		public string getName()
		{
			return name;
		}

		public string getObjectId()
		{
			return oid;
		}
	}

	public static class CurveDB
	{
		private static readonly java.util.ArrayList curves = new java.util.ArrayList();

		static CurveDB()
		{
			curves.add(new NamedCurve("secp256r1 [NIST P-256, X9.62 prime256v1]", "1.2.840.10045.3.1.7"));
			curves.add(new NamedCurve("secp384r1 [NIST P-384]", "1.3.132.0.34"));
			curves.add(new NamedCurve("secp521r1 [NIST P-521]", "1.3.132.0.35"));
			string[] brainpool = { "160", "192", "224", "256", "320", "384", "512" };
			for (int i = 0; i < brainpool.Length; i++)
			{
				curves.add(new NamedCurve("brainpoolP" + brainpool[i] + "r1", "1.3.36.3.3.2.8.1.1." + (2 * i + 1)));
				curves.add(new NamedCurve("brainpoolP" + brainpool[i] + "t1", "1.3.36.3.3.2.8.1.1." + (2 * i + 2)));
			}
		}

		public static java.util.Collection getSupportedCurves()
		{
			return curves;
		}
	}
}
