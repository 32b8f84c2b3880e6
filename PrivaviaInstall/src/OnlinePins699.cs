/*
 * Holds a fixed table of expected digest values for an install bundle: one bundle-level value plus
 * a map from relative file path to a 64-character lowercase hexadecimal string, which is 256 bits
 * per entry. The class has no methods, so callers read Bundle and Files directly, and any hashing
 * or comparison happens elsewhere. The keyed paths cover an executable, several scripts, JSON
 * plans and a manifest, a source archive, a readme, a notice index and many third-party license
 * texts under THIRD_PARTY_NOTICES. Paths use forward slashes, so a caller building keys from
 * platform paths must normalise separators before looking them up.
 */
using System.Collections.Generic;

/// <summary>
/// Being static, the class is never instantiated, and its readonly field is filled once by the type
/// initializer before first use. If that initializer throws, for example on a repeated key in
/// Files, every later access to the type in the same process fails with a
/// TypeInitializationException rather than only the first.
/// </summary>
public static class OnlinePins699
{
    /// <summary>
    /// Bundle is the same string as the value stored for application-manifest.json in Files, so the
    /// bundle-level value and the manifest's per-file value match today; changing one without the
    /// other makes them disagree. Because it is a const, the string is copied into any assembly
    /// that references it at that assembly's compile time, so editing it here has no effect on
    /// already-built callers until they are rebuilt.
    /// </summary>
    public const string Bundle = "3cc512020fff51eb957692ba228212f86415b7de8f35815d90452f4e681347b7";
    /// <summary>
    /// Maps a relative path to its expected value using the default string comparer, which is
    /// ordinal and case-sensitive, so "readme.txt" or a backslash-separated path will not find an
    /// entry, and TryGetValue returns false for any unlisted path. Keys must be unique, since the
    /// collection initializer calls Add and a repeated key throws during type initialization.
    /// Values, however, repeat freely: the LICENSE-APACHE entries for base64, bitflags and cfg-if
    /// share one value, and several LICENSE-MIT entries share another, so the map cannot be
    /// inverted from value back to a single path. The readonly modifier fixes only the reference,
    /// not the contents, and Dictionary supports concurrent reads only while nothing writes to it.
    /// </summary>
    public static readonly Dictionary<string, string> Files =
        new Dictionary<string, string>()
    {
            { "InstallerCore.exe", "70875dee07b3900691dc699b22d9ada0e9b4f273bcbaba3585f1d5c07b160837" },
            { "installer699.py", "78fe7008bb3d393bd2a172e098a23f2a778978bba1dde739007d73f91c703c03" },
            { "trust699.py", "01402961f131df65388cad0a618f0b3a1fb68e409a5ea88c051743f8f77baf1f" },
            { "flow699.py", "c2b9cdc77e36f71096cd7b07a151a4cc4e45e761c527a94d4cd342971038accb" },
            { "RuntimeFetch699.py", "63a991af0c39a6c4d25799dc6f39a27341e040aaf6107d843a3657ec87c50d9f" },
            { "download-plan699.json", "bd8ae25a4c726042a4cf59144474a2282fcfe9ba6abcf838703c7c2b2174b490" },
            { "application-manifest.json", "3cc512020fff51eb957692ba228212f86415b7de8f35815d90452f4e681347b7" },
            { "source.zip", "2c3b7bb44d3e07c6c0e68fb38beaa6622512b8329e097e159510aaa86542def2" },
            { "README.txt", "9fea838c3aa0d1e310da843bc4b64dc34948e31e0ca4ca2c6f1c459d2369e00c" },
            { "NOTICE-INDEX.json", "a280dbf80319070a1388d6eae561c2db4439fc32d64b60d79dca8624a7b288a1" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/cffi-2.1.1-libffi-x86-x64-LICENSE", "40a537c7d74baeed3831304e92d1664ababd7ad8a3cf29f11a257c9e47145248" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/ffi.c.txt", "108731d17591067d0392bcd1fad6554b0f77fb2c60e265b6775e20de4f901bea" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/ffi.h.txt", "9a09f772e1b95b2eb12af72ea6ba091bc856f5b94af6cb0d25eb087ccb1cd8e6" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/ffi_common.h.txt", "6d4f3926199e26dc8e8d53db6885c1ccfbe2eb929c0017f73a57e94c99563a73" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/ffitarget.h.txt", "f6e1b2b3945d8ef608d7428baaed8664f976d69e9d2b115ff1aa640eb3deda18" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/prep_cif.c.txt", "f45f79a1d249632c1d7318810a93d439f50e7c8676272af749393b5699867aa3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/libffi-source-notices/types.c.txt", "6a96bc0004cfb2d1f379b843cf16f53e8ec1b539b9beb56d5a8486ecfc7c2856" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/OpenSSL-4.0.2-LICENSE.txt", "7d5450cb2d142651b8afa315b5f238efc805dad827d91ba367d8516bc9d49e7a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/asn1-0.24.1/LICENSE", "c6deb2d156619439e147f8b62e1b3928598c8e3652ec8b56cc039490696b3985" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/asn1_derive-0.24.1/LICENSE", "c6deb2d156619439e147f8b62e1b3928598c8e3652ec8b56cc039490696b3985" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/base64-0.23.0/LICENSE-APACHE", "a60eea817514531668d7e00765731449fe14d059d3249e0bc93b36de45f759f2" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/base64-0.23.0/LICENSE-MIT", "ab499c75a0f0da8e0fe83bf9ba3a27e5c39705310f07107c6c66b69958d2401c" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/bitflags-2.13.1/LICENSE-APACHE", "a60eea817514531668d7e00765731449fe14d059d3249e0bc93b36de45f759f2" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/bitflags-2.13.1/LICENSE-MIT", "6485b8ed310d3f0340bf1ad1f47645069ce4069dcc6bb46c7d5c6faf41de1fdb" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/cfg-if-1.0.4/LICENSE-APACHE", "a60eea817514531668d7e00765731449fe14d059d3249e0bc93b36de45f759f2" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/cfg-if-1.0.4/LICENSE-MIT", "378f5840b258e2779c39418f3f2d7b2ba96f1c7917dd6be0713f88305dbda397" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/foreign-types-0.3.2/LICENSE-APACHE", "c6596eb7be8581c18be736c846fb9173b69eccf6ef94c5135893ec56bd92ba08" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/foreign-types-0.3.2/LICENSE-MIT", "333ea3aaa3cadb819f4acd9f9153f9feee060a995ca8710f32bc5bd9a4b91734" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/foreign-types-shared-0.1.1/LICENSE-APACHE", "c6596eb7be8581c18be736c846fb9173b69eccf6ef94c5135893ec56bd92ba08" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/foreign-types-shared-0.1.1/LICENSE-MIT", "333ea3aaa3cadb819f4acd9f9153f9feee060a995ca8710f32bc5bd9a4b91734" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/heck-0.5.0/LICENSE-APACHE", "a60eea817514531668d7e00765731449fe14d059d3249e0bc93b36de45f759f2" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/heck-0.5.0/LICENSE-MIT", "7b63ecd5f1902af1b63729947373683c32745c16a10e8e6292e2e2dcd7e90ae0" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/itoa-1.0.18/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/itoa-1.0.18/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/libc-0.2.189/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/libc-0.2.189/LICENSE-MIT", "123a331b5dbf04c30097fa43b8f858bc85df671fe776de498d01f3d6b7c1f69e" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/once_cell-1.21.4/LICENSE-APACHE", "a60eea817514531668d7e00765731449fe14d059d3249e0bc93b36de45f759f2" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/once_cell-1.21.4/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/openssl-0.10.81/LICENSE", "f3d4287b4a21c5176fea2f9bd4ae800696004e2fb8e05cbc818be513f188a941" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/openssl-0.10.81/LICENSE-APACHE", "c6596eb7be8581c18be736c846fb9173b69eccf6ef94c5135893ec56bd92ba08" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/openssl-macros-0.1.1/LICENSE-APACHE", "c6596eb7be8581c18be736c846fb9173b69eccf6ef94c5135893ec56bd92ba08" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/openssl-macros-0.1.1/LICENSE-MIT", "ea5ab440900ab271811d5c2dc02a9de6e03a6956ac5727e85c11d76df5883d30" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/openssl-sys-0.9.117/LICENSE-MIT", "378f5840b258e2779c39418f3f2d7b2ba96f1c7917dd6be0713f88305dbda397" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pem-4.0.0/LICENSE.md", "b7c76ff4466a3aeb6a7d903e81b651335e97d64ecb857e2ee9812a36c6fd1acf" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/portable-atomic-1.14.0/LICENSE-APACHE", "0d542e0c8804e39aa7f37eb00da5a762149dc682d7829451287e11b938e94594" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/portable-atomic-1.14.0/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/proc-macro2-1.0.107/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/proc-macro2-1.0.107/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-0.29.0/LICENSE-APACHE", "32c76dbe0e73d79100d5ece77c158399f2e2541bc5c78548a4ba45c1cb53c5c9" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-0.29.0/LICENSE-MIT", "afcbe3b2e6b37172b5a9ca869ee4c0b8cdc09316e5d4384864154482c33e5af6" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-ffi-0.29.0/LICENSE-APACHE", "32c76dbe0e73d79100d5ece77c158399f2e2541bc5c78548a4ba45c1cb53c5c9" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-ffi-0.29.0/LICENSE-MIT", "afcbe3b2e6b37172b5a9ca869ee4c0b8cdc09316e5d4384864154482c33e5af6" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-macros-0.29.0/LICENSE-APACHE", "32c76dbe0e73d79100d5ece77c158399f2e2541bc5c78548a4ba45c1cb53c5c9" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-macros-0.29.0/LICENSE-MIT", "afcbe3b2e6b37172b5a9ca869ee4c0b8cdc09316e5d4384864154482c33e5af6" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-macros-backend-0.29.0/LICENSE-APACHE", "32c76dbe0e73d79100d5ece77c158399f2e2541bc5c78548a4ba45c1cb53c5c9" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/pyo3-macros-backend-0.29.0/LICENSE-MIT", "afcbe3b2e6b37172b5a9ca869ee4c0b8cdc09316e5d4384864154482c33e5af6" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/quote-1.0.47/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/quote-1.0.47/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/self_cell-1.3.0/LICENSE-APACHE", "c71d239df91726fc519c6eb72d318ec65820627232b2f796219e87dcf35d0ab4" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/self_cell-1.3.0/LICENSE-GPLv2", "f9c375a1be4a41f7b70301dd83c91cb89e41567478859b77eef375a52d782505" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/syn-2.0.119/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/syn-2.0.119/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/unicode-ident-1.0.24/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/unicode-ident-1.0.24/LICENSE-MIT", "23f18e03dc49df91622fe2a76176497404e46ced8a715d9d2b67a7446571cca3" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust/unicode-ident-1.0.24/LICENSE-UNICODE", "f7db81051789b729fea528a63ec4c938fdcb93d9d61d97dc8cc2e9df6d47f2a1" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust-standard-library/COPYRIGHT", "172020dbfd5b53a226dfde77616190a48dcff519b0bc0e6deb91a8450782c4af" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust-standard-library/LICENSE-APACHE", "62c7a1e35f56406896d7aa7ca52d0cc0d272ac022b5d2796e7d6905db8a3636a" },
            { "THIRD_PARTY_NOTICES/runtime/licenses/native404/rust-standard-library/LICENSE-MIT", "b71bd43a069ca0641a9ecfe585ca7b3c53b5cc1608f8b68321168698e28b5ea1" },
    };
}
