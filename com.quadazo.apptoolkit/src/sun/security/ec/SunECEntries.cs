/*
 * Fills a provider property map with elliptic-curve service registrations in the standard JCA key
 * format. "Type.Algorithm" maps to an implementing class name, "Alg.Alias.Type.Name" maps an alias
 * to an algorithm, and "Type.Algorithm Attribute" holds attributes such as KeySize or
 * ImplementedIn. The key factory and algorithm parameters are always registered, including a
 * SupportedCurves string built from CurveDB. The signature, key pair generator and ECDH entries
 * follow only when the caller asks for the full implementation.
 */
namespace sun.security.ec
{
    internal sealed class SunECEntries
    {
        /// <summary>
        /// The private constructor keeps the class static-only, so putEntries is its sole entry
        /// point.
        /// </summary>
        private SunECEntries()
        {
        }

        /// <summary>
        /// Uses map.put, so any existing value under the same key is replaced.
        /// </summary>
        internal static void putEntries(java.util.Map map, bool useFullImplementation)
        {
            map.put("KeyFactory.EC", "sun.security.ec.ECKeyFactory");
            map.put("Alg.Alias.KeyFactory.EllipticCurve", "EC");
            map.put("KeyFactory.EC ImplementedIn", "Software");

            map.put("AlgorithmParameters.EC", "sun.security.ec.ECParameters");
            map.put("Alg.Alias.AlgorithmParameters.EllipticCurve", "EC");
            map.put("Alg.Alias.AlgorithmParameters.1.2.840.10045.2.1", "EC");
            map.put("AlgorithmParameters.EC KeySize", "256");
            map.put("AlgorithmParameters.EC ImplementedIn", "Software");

            // Builds SupportedCurves as bracketed groups joined by "|". Each group lists a curve's
            // trimmed common names, each followed by a comma, then its object id. With no curves
            // the value is an empty string.
            var firstCurve = true;
            var supportedCurves = new java.lang.StringBuilder();
            var nameSplitPattern = java.util.regex.Pattern.compile(",|\\[|\\]");
            var curves = CurveDB.getSupportedCurves();
            var iterator = curves.iterator();
            while (iterator.hasNext())
            {
                var namedCurve = (NamedCurve)iterator.next();
                // firstCurve suppresses the separator before the first group, so no leading "|"
                // appears.
                if (!firstCurve)
                {
                    supportedCurves.append("|");
                }
                else
                {
                    firstCurve = false;
                }
                supportedCurves.append("[");
                // Example: a name "a [b]" splits into "a " and "b", because Java split drops the
                // trailing empty piece after "]". The group then becomes "[a,b," followed by the
                // object id and "]".
                var commonNames = nameSplitPattern.split(java.lang.CharSequence.Cast(namedCurve.getName()));
                foreach (var commonName in commonNames)
                {
                    supportedCurves.append(java.lang.String.instancehelper_trim(commonName));
                    supportedCurves.append(",");
                }
                supportedCurves.append(namedCurve.getObjectId());
                supportedCurves.append("]");
            }
            map.put("AlgorithmParameters.EC SupportedCurves", supportedCurves.toString());

            // Without the full implementation only the key factory and parameter entries above are
            // registered, and signatures, key pair generation and ECDH are left out.
            if (!useFullImplementation)
            {
                return;
            }

            map.put("Signature.NONEwithECDSA", "sun.security.ec.ECDSASignature$Raw");
            map.put("Signature.SHA1withECDSA", "sun.security.ec.ECDSASignature$SHA1");
            // Each signature is also reachable by its OID, registered both with and without the
            // "OID." prefix.
            map.put("Alg.Alias.Signature.OID.1.2.840.10045.4.1", "SHA1withECDSA");
            map.put("Alg.Alias.Signature.1.2.840.10045.4.1", "SHA1withECDSA");
            map.put("Signature.SHA224withECDSA", "sun.security.ec.ECDSASignature$SHA224");
            map.put("Alg.Alias.Signature.OID.1.2.840.10045.4.3.1", "SHA224withECDSA");
            map.put("Alg.Alias.Signature.1.2.840.10045.4.3.1", "SHA224withECDSA");
            map.put("Signature.SHA256withECDSA", "sun.security.ec.ECDSASignature$SHA256");
            map.put("Alg.Alias.Signature.OID.1.2.840.10045.4.3.2", "SHA256withECDSA");
            map.put("Alg.Alias.Signature.1.2.840.10045.4.3.2", "SHA256withECDSA");
            map.put("Signature.SHA384withECDSA", "sun.security.ec.ECDSASignature$SHA384");
            map.put("Alg.Alias.Signature.OID.1.2.840.10045.4.3.3", "SHA384withECDSA");
            map.put("Alg.Alias.Signature.1.2.840.10045.4.3.3", "SHA384withECDSA");
            map.put("Signature.SHA512withECDSA", "sun.security.ec.ECDSASignature$SHA512");
            map.put("Alg.Alias.Signature.OID.1.2.840.10045.4.3.4", "SHA512withECDSA");
            map.put("Alg.Alias.Signature.1.2.840.10045.4.3.4", "SHA512withECDSA");

            var ecKeyClasses = "java.security.interfaces.ECPublicKey|java.security.interfaces.ECPrivateKey";
            map.put("Signature.NONEwithECDSA SupportedKeyClasses", ecKeyClasses);
            map.put("Signature.SHA1withECDSA SupportedKeyClasses", ecKeyClasses);
            map.put("Signature.SHA224withECDSA SupportedKeyClasses", ecKeyClasses);
            map.put("Signature.SHA256withECDSA SupportedKeyClasses", ecKeyClasses);
            map.put("Signature.SHA384withECDSA SupportedKeyClasses", ecKeyClasses);
            map.put("Signature.SHA512withECDSA SupportedKeyClasses", ecKeyClasses);

            // Among the signatures, only SHA1withECDSA carries a KeySize attribute.
            map.put("Signature.SHA1withECDSA KeySize", "256");

            map.put("Signature.NONEwithECDSA ImplementedIn", "Software");
            map.put("Signature.SHA1withECDSA ImplementedIn", "Software");
            map.put("Signature.SHA224withECDSA ImplementedIn", "Software");
            map.put("Signature.SHA256withECDSA ImplementedIn", "Software");
            map.put("Signature.SHA384withECDSA ImplementedIn", "Software");
            map.put("Signature.SHA512withECDSA ImplementedIn", "Software");

            map.put("KeyPairGenerator.EC", "sun.security.ec.ECKeyPairGenerator");
            map.put("Alg.Alias.KeyPairGenerator.EllipticCurve", "EC");
            map.put("KeyPairGenerator.EC KeySize", "256");
            map.put("KeyPairGenerator.EC ImplementedIn", "Software");

            map.put("KeyAgreement.ECDH", "sun.security.ec.ECDHKeyAgreement");
            map.put("KeyAgreement.ECDH SupportedKeyClasses", ecKeyClasses);
            map.put("KeyAgreement.ECDH ImplementedIn", "Software");
        }
    }
}
