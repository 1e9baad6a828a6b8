namespace DD.Resources.Strings {
    public partial class Default_aspx {
        
        public static string msg2007 {
            get {
                return ResourceManager.GetString("msg2007", resourceCulture);
            }
        }
        
        public static string msg2008 {
            get {
                return ResourceManager.GetString("msg2008", resourceCulture);
            }
        }
        
        public static string msg2009 {
            get {
                return ResourceManager.GetString("msg2009", resourceCulture);
            }
        }
        
        public static string msg2010 {
            get {
                return ResourceManager.GetString("msg2010", resourceCulture);
            }
        }
        
        public static string msg2011 {
            get {
                return ResourceManager.GetString("msg2011", resourceCulture);
            }
        }
        
        public static string msg2012 {
            get {
                return ResourceManager.GetString("msg2012", resourceCulture);
            }
        }
        
        public static string msg2013 {
            get {
                return ResourceManager.GetString("msg2013", resourceCulture);
            }
        }
        
        public static string msg2014 {
            get {
                return ResourceManager.GetString("msg2014", resourceCulture);
            }
        }
        
        public static string msg2015 {
            get {
                return ResourceManager.GetString("msg2015", resourceCulture);
            }
        }
        
        public static string msg2016 {
            get {
                return ResourceManager.GetString("msg2016", resourceCulture);
            }
        }
        
        public static string msg2017 {
            get {
                return ResourceManager.GetString("msg2017", resourceCulture);
            }
        }
        
        public static string msg2018 {
            get {
                return ResourceManager.GetString("msg2018", resourceCulture);
            }
        }
        
        public static string msg2019 {
            get {
                return ResourceManager.GetString("msg2019", resourceCulture);
            }
        }
        
        public static string msg2020 {
            get {
                return ResourceManager.GetString("msg2020", resourceCulture);
            }
        }
        
        public static string msg2021 {
            get {
                return ResourceManager.GetString("msg2021", resourceCulture);
            }
        }
        
        public static string msg2022 {
            get {
                return ResourceManager.GetString("msg2022", resourceCulture);
            }
        }
        
        public static string msg2023 {
            get {
                return ResourceManager.GetString("msg2023", resourceCulture);
            }
        }
        
        public static string msg2024 {
            get {
                return ResourceManager.GetString("msg2024", resourceCulture);
            }
        }
        
        public static string msg2025 {
            get {
                return ResourceManager.GetString("msg2025", resourceCulture);
            }
        }
        
        public static string msg2026 {
            get {
                return ResourceManager.GetString("msg2026", resourceCulture);
            }
        }
        
        public static string msg2027 {
            get {
                return ResourceManager.GetString("msg2027", resourceCulture);
            }
        }
        
        public static string msg2028 {
            get {
                return ResourceManager.GetString("msg2028", resourceCulture);
            }
        }
        
        public static string msg2029 {
            get {
                return ResourceManager.GetString("msg2029", resourceCulture);
            }
        }
        
        public static string msg2030 {
            get {
                return ResourceManager.GetString("msg2030", resourceCulture);
            }
        }
        
        public static string msg2031 {
            get {
                return ResourceManager.GetString("msg2031", resourceCulture);
            }
        }
        
        public static string msg2032 {
            get {
                return ResourceManager.GetString("msg2032", resourceCulture);
            }
        }
        
        public static string msg2033 {
            get {
                return ResourceManager.GetString("msg2033", resourceCulture);
            }
        }
        
        public static string msg2035 {
            get {
                return ResourceManager.GetString("msg2035", resourceCulture);
            }
        }
        
        public static string msg2036 {
            get {
                return ResourceManager.GetString("msg2036", resourceCulture);
            }
        }
        
        public static string msg2037 {
            get {
                return ResourceManager.GetString("msg2037", resourceCulture);
            }
        }
        
        public static string msg2038 {
            get {
                return ResourceManager.GetString("msg2038", resourceCulture);
            }
        }
        
        public static string msg2039 {
            get {
                return ResourceManager.GetString("msg2039", resourceCulture);
            }
        }
        
        public static string msg2040 {
            get {
                return ResourceManager.GetString("msg2040", resourceCulture);
            }
        }
        
        public static string msg2041 {
            get {
                return ResourceManager.GetString("msg2041", resourceCulture);
            }
        }
        
        public static string msg2042 {
            get {
                return ResourceManager.GetString("msg2042", resourceCulture);
            }
        }
        
        public static string msg2043 {
            get {
                return ResourceManager.GetString("msg2043", resourceCulture);
            }
        }
        
        public static string msg2044 {
            get {
                return ResourceManager.GetString("msg2044", resourceCulture);
            }
        }
        
        public static string msg2045 {
            get {
                return ResourceManager.GetString("msg2045", resourceCulture);
            }
        }
        
        public static string msg2046 {
            get {
                return ResourceManager.GetString("msg2046", resourceCulture);
            }
        }
        
        public static string msg2047 {
            get {
                return ResourceManager.GetString("msg2047", resourceCulture);
            }
        }
        
        public static string msg2048 {
            get {
                return ResourceManager.GetString("msg2048", resourceCulture);
            }
        }
        
        public static string msg2049 {
            get {
                return ResourceManager.GetString("msg2049", resourceCulture);
            }
        }
        
        public static string msg2050 {
            get {
                return ResourceManager.GetString("msg2050", resourceCulture);
            }
        }
        
        public static string msg2051 {
            get {
                return ResourceManager.GetString("msg2051", resourceCulture);
            }
        }
        
        public static string msg2052 {
            get {
                return ResourceManager.GetString("msg2052", resourceCulture);
            }
        }
        
        public static string msg2053 {
            get {
                return ResourceManager.GetString("msg2053", resourceCulture);
            }
        }
        
        public static string msg2054 {
            get {
                return ResourceManager.GetString("msg2054", resourceCulture);
            }
        }
        
        public static string msg2055 {
            get {
                return ResourceManager.GetString("msg2055", resourceCulture);
            }
        }
        
        public static string msg2056 {
            get {
                return ResourceManager.GetString("msg2056", resourceCulture);
            }
        }
        
        public static string msg2057 {
            get {
                return ResourceManager.GetString("msg2057", resourceCulture);
            }
        }
        
        public static string msg2058 {
            get {
                return ResourceManager.GetString("msg2058", resourceCulture);
            }
        }
        
        public static string msg2059 {
            get {
                return ResourceManager.GetString("msg2059", resourceCulture);
            }
        }
        
        public static string msg2060 {
            get {
                return ResourceManager.GetString("msg2060", resourceCulture);
            }
        }
        
        public static string msg2061 {
            get {
                return ResourceManager.GetString("msg2061", resourceCulture);
            }
        }
        
        public static string msg2062 {
            get {
                return ResourceManager.GetString("msg2062", resourceCulture);
            }
        }
        
        public static string msg2063 {
            get {
                return ResourceManager.GetString("msg2063", resourceCulture);
            }
        }
        
        public static string msg2064 {
            get {
                return ResourceManager.GetString("msg2064", resourceCulture);
            }
        }
        
        public static string msg2065 {
            get {
                return ResourceManager.GetString("msg2065", resourceCulture);
            }
        }
        
        public static string msg2066 {
            get {
                return ResourceManager.GetString("msg2066", resourceCulture);
            }
        }
        
        public static string msg2067 {
            get {
                return ResourceManager.GetString("msg2067", resourceCulture);
            }
        }
        
        public static string msg2068 {
            get {
                return ResourceManager.GetString("msg2068", resourceCulture);
            }
        }
        
        public static string msg2069 {
            get {
                return ResourceManager.GetString("msg2069", resourceCulture);
            }
        }
        
        public static string msg2070 {
            get {
                return ResourceManager.GetString("msg2070", resourceCulture);
            }
        }
        
        public static string msg2071 {
            get {
                return ResourceManager.GetString("msg2071", resourceCulture);
            }
        }
        
        public static string msg2072 {
            get {
                return ResourceManager.GetString("msg2072", resourceCulture);
            }
        }
        
        public static string msg2075 {
            get {
                return ResourceManager.GetString("msg2075", resourceCulture);
            }
        }
        
        public static string msg2076 {
            get {
                return ResourceManager.GetString("msg2076", resourceCulture);
            }
        }
        
        public static string msg2077 {
            get {
                return ResourceManager.GetString("msg2077", resourceCulture);
            }
        }
        
        public static string msg2078 {
            get {
                return ResourceManager.GetString("msg2078", resourceCulture);
            }
        }
        
        public static string msg2079 {
            get {
                return ResourceManager.GetString("msg2079", resourceCulture);
            }
        }
        
        public static string msg2080 {
            get {
                return ResourceManager.GetString("msg2080", resourceCulture);
            }
        }
        
        public static string msg2081 {
            get {
                return ResourceManager.GetString("msg2081", resourceCulture);
            }
        }
        
        public static string msg2082 {
            get {
                return ResourceManager.GetString("msg2082", resourceCulture);
            }
        }
        
        public static string msg2083 {
            get {
                return ResourceManager.GetString("msg2083", resourceCulture);
            }
        }
        
        public static string msg2084 {
            get {
                return ResourceManager.GetString("msg2084", resourceCulture);
            }
        }
        
        public static string msg2085 {
            get {
                return ResourceManager.GetString("msg2085", resourceCulture);
            }
        }
        
        public static string msg2086 {
            get {
                return ResourceManager.GetString("msg2086", resourceCulture);
            }
        }
        
        public static string msg2087 {
            get {
                return ResourceManager.GetString("msg2087", resourceCulture);
            }
        }
        
        public static string msg2088 {
            get {
                return ResourceManager.GetString("msg2088", resourceCulture);
            }
        }
        
        public static string msg2089 {
            get {
                return ResourceManager.GetString("msg2089", resourceCulture);
            }
        }
        
        public static string msg2090 {
            get {
                return ResourceManager.GetString("msg2090", resourceCulture);
            }
        }
        
        public static string msg2091 {
            get {
                return ResourceManager.GetString("msg2091", resourceCulture);
            }
        }
        
        public static string msg2092 {
            get {
                return ResourceManager.GetString("msg2092", resourceCulture);
            }
        }
        
        public static string msg2093 {
            get {
                return ResourceManager.GetString("msg2093", resourceCulture);
            }
        }
        
        public static string msg2094 {
            get {
                return ResourceManager.GetString("msg2094", resourceCulture);
            }
        }
        
        public static string msg2095 {
            get {
                return ResourceManager.GetString("msg2095", resourceCulture);
            }
        }
        
        public static string msg2096 {
            get {
                return ResourceManager.GetString("msg2096", resourceCulture);
            }
        }
        
        public static string msg2097 {
            get {
                return ResourceManager.GetString("msg2097", resourceCulture);
            }
        }
        
        public static string msg2098 {
            get {
                return ResourceManager.GetString("msg2098", resourceCulture);
            }
        }
        
        public static string msg2099 {
            get {
                return ResourceManager.GetString("msg2099", resourceCulture);
            }
        }
        
        public static string msg2100 {
            get {
                return ResourceManager.GetString("msg2100", resourceCulture);
            }
        }
        
        public static string msg2101 {
            get {
                return ResourceManager.GetString("msg2101", resourceCulture);
            }
        }
        
        public static string msg2102 {
            get {
                return ResourceManager.GetString("msg2102", resourceCulture);
            }
        }
        
        public static string msg2103 {
            get {
                return ResourceManager.GetString("msg2103", resourceCulture);
            }
        }
        
        public static string msg2104 {
            get {
                return ResourceManager.GetString("msg2104", resourceCulture);
            }
        }
        
        public static string msg2105 {
            get {
                return ResourceManager.GetString("msg2105", resourceCulture);
            }
        }
        
        public static string msg2106 {
            get {
                return ResourceManager.GetString("msg2106", resourceCulture);
            }
        }
        
        public static string msg2107 {
            get {
                return ResourceManager.GetString("msg2107", resourceCulture);
            }
        }
        
        public static string msg2108 {
            get {
                return ResourceManager.GetString("msg2108", resourceCulture);
            }
        }
        
        public static string msg2109 {
            get {
                return ResourceManager.GetString("msg2109", resourceCulture);
            }
        }
        
        public static string msg2110 {
            get {
                return ResourceManager.GetString("msg2110", resourceCulture);
            }
        }
        
        public static string msg2111 {
            get {
                return ResourceManager.GetString("msg2111", resourceCulture);
            }
        }
        
        public static string msg2112 {
            get {
                return ResourceManager.GetString("msg2112", resourceCulture);
            }
        }
        
        public static string msg2113 {
            get {
                return ResourceManager.GetString("msg2113", resourceCulture);
            }
        }
        
        public static string msg2114 {
            get {
                return ResourceManager.GetString("msg2114", resourceCulture);
            }
        }
        
        public static string msg2115 {
            get {
                return ResourceManager.GetString("msg2115", resourceCulture);
            }
        }
        
        public static string msg2116 {
            get {
                return ResourceManager.GetString("msg2116", resourceCulture);
            }
        }
        
        public static string msg2117 {
            get {
                return ResourceManager.GetString("msg2117", resourceCulture);
            }
        }
        
        public static string msg2118 {
            get {
                return ResourceManager.GetString("msg2118", resourceCulture);
            }
        }
        
        public static string msg2119 {
            get {
                return ResourceManager.GetString("msg2119", resourceCulture);
            }
        }
        
        public static string msg2120 {
            get {
                return ResourceManager.GetString("msg2120", resourceCulture);
            }
        }
        
        public static string msg2122 {
            get {
                return ResourceManager.GetString("msg2122", resourceCulture);
            }
        }
        
        public static string msg2123 {
            get {
                return ResourceManager.GetString("msg2123", resourceCulture);
            }
        }
        
        public static string msg2124 {
            get {
                return ResourceManager.GetString("msg2124", resourceCulture);
            }
        }
        
        public static string msg2125 {
            get {
                return ResourceManager.GetString("msg2125", resourceCulture);
            }
        }
        
        public static string msg2126 {
            get {
                return ResourceManager.GetString("msg2126", resourceCulture);
            }
        }
        
        public static string msg2127 {
            get {
                return ResourceManager.GetString("msg2127", resourceCulture);
            }
        }
        
        public static string msg2128 {
            get {
                return ResourceManager.GetString("msg2128", resourceCulture);
            }
        }
        
        public static string msg2129 {
            get {
                return ResourceManager.GetString("msg2129", resourceCulture);
            }
        }
        
        public static string msg2130 {
            get {
                return ResourceManager.GetString("msg2130", resourceCulture);
            }
        }
        
        public static string msg2131 {
            get {
                return ResourceManager.GetString("msg2131", resourceCulture);
            }
        }
        
        public static string msg2132 {
            get {
                return ResourceManager.GetString("msg2132", resourceCulture);
            }
        }
        
        public static string msg2133 {
            get {
                return ResourceManager.GetString("msg2133", resourceCulture);
            }
        }
        
        public static string msg2134 {
            get {
                return ResourceManager.GetString("msg2134", resourceCulture);
            }
        }
        
        public static string msg2135 {
            get {
                return ResourceManager.GetString("msg2135", resourceCulture);
            }
        }
        
        public static string msg2136 {
            get {
                return ResourceManager.GetString("msg2136", resourceCulture);
            }
        }
        
        public static string msg2137 {
            get {
                return ResourceManager.GetString("msg2137", resourceCulture);
            }
        }
        
        public static string msg2138 {
            get {
                return ResourceManager.GetString("msg2138", resourceCulture);
            }
        }
        
        public static string msg2139 {
            get {
                return ResourceManager.GetString("msg2139", resourceCulture);
            }
        }
        
        public static string msg2140 {
            get {
                return ResourceManager.GetString("msg2140", resourceCulture);
            }
        }
        
        public static string msg2141 {
            get {
                return ResourceManager.GetString("msg2141", resourceCulture);
            }
        }
        
        public static string msg2142 {
            get {
                return ResourceManager.GetString("msg2142", resourceCulture);
            }
        }
        
        public static string msg2143 {
            get {
                return ResourceManager.GetString("msg2143", resourceCulture);
            }
        }
        
        public static string msg2144 {
            get {
                return ResourceManager.GetString("msg2144", resourceCulture);
            }
        }
        
        public static string msg2145 {
            get {
                return ResourceManager.GetString("msg2145", resourceCulture);
            }
        }
        
        public static string msg2146 {
            get {
                return ResourceManager.GetString("msg2146", resourceCulture);
            }
        }
        
        public static string msg2149 {
            get {
                return ResourceManager.GetString("msg2149", resourceCulture);
            }
        }
        
        public static string msg2150 {
            get {
                return ResourceManager.GetString("msg2150", resourceCulture);
            }
        }
        
        public static string msg2151 {
            get {
                return ResourceManager.GetString("msg2151", resourceCulture);
            }
        }
        
        public static string msg2153 {
            get {
                return ResourceManager.GetString("msg2153", resourceCulture);
            }
        }
        
        public static string msg2154 {
            get {
                return ResourceManager.GetString("msg2154", resourceCulture);
            }
        }
        
        public static string msg2155 {
            get {
                return ResourceManager.GetString("msg2155", resourceCulture);
            }
        }
        
        public static string msg2156 {
            get {
                return ResourceManager.GetString("msg2156", resourceCulture);
            }
        }
        
        public static string msg2157 {
            get {
                return ResourceManager.GetString("msg2157", resourceCulture);
            }
        }
        
        public static string msg2158 {
            get {
                return ResourceManager.GetString("msg2158", resourceCulture);
            }
        }
        
        public static string msg2159 {
            get {
                return ResourceManager.GetString("msg2159", resourceCulture);
            }
        }
        
        public static string msg2160 {
            get {
                return ResourceManager.GetString("msg2160", resourceCulture);
            }
        }
        
        public static string msg2161 {
            get {
                return ResourceManager.GetString("msg2161", resourceCulture);
            }
        }
        
        public static string msg2162 {
            get {
                return ResourceManager.GetString("msg2162", resourceCulture);
            }
        }
        
        public static string msg2163 {
            get {
                return ResourceManager.GetString("msg2163", resourceCulture);
            }
        }
        
        public static string msg2164 {
            get {
                return ResourceManager.GetString("msg2164", resourceCulture);
            }
        }
        
        public static string msg2165 {
            get {
                return ResourceManager.GetString("msg2165", resourceCulture);
            }
        }
        
        public static string msg2166 {
            get {
                return ResourceManager.GetString("msg2166", resourceCulture);
            }
        }
        
        public static string msg2167 {
            get {
                return ResourceManager.GetString("msg2167", resourceCulture);
            }
        }
        
        public static string msg2168 {
            get {
                return ResourceManager.GetString("msg2168", resourceCulture);
            }
        }
        
        public static string msg2169 {
            get {
                return ResourceManager.GetString("msg2169", resourceCulture);
            }
        }
        
        public static string msg2170 {
            get {
                return ResourceManager.GetString("msg2170", resourceCulture);
            }
        }
        
        public static string msg2171 {
            get {
                return ResourceManager.GetString("msg2171", resourceCulture);
            }
        }
        
        public static string msg2172 {
            get {
                return ResourceManager.GetString("msg2172", resourceCulture);
            }
        }
        
        public static string msg2173 {
            get {
                return ResourceManager.GetString("msg2173", resourceCulture);
            }
        }
        
        public static string msg2174 {
            get {
                return ResourceManager.GetString("msg2174", resourceCulture);
            }
        }
        
        public static string msg2175 {
            get {
                return ResourceManager.GetString("msg2175", resourceCulture);
            }
        }
        
        public static string msg2176 {
            get {
                return ResourceManager.GetString("msg2176", resourceCulture);
            }
        }
        
        public static string msg2177 {
            get {
                return ResourceManager.GetString("msg2177", resourceCulture);
            }
        }
        
        public static string msg2178 {
            get {
                return ResourceManager.GetString("msg2178", resourceCulture);
            }
        }
        
        public static string msg2179 {
            get {
                return ResourceManager.GetString("msg2179", resourceCulture);
            }
        }
        
        public static string msg2180 {
            get {
                return ResourceManager.GetString("msg2180", resourceCulture);
            }
        }
        
        public static string msg2181 {
            get {
                return ResourceManager.GetString("msg2181", resourceCulture);
            }
        }
        
        public static string msg2182 {
            get {
                return ResourceManager.GetString("msg2182", resourceCulture);
            }
        }
        
        public static string msg2183 {
            get {
                return ResourceManager.GetString("msg2183", resourceCulture);
            }
        }
        
        public static string msg2184 {
            get {
                return ResourceManager.GetString("msg2184", resourceCulture);
            }
        }
        
        public static string msg2185 {
            get {
                return ResourceManager.GetString("msg2185", resourceCulture);
            }
        }
        
        public static string msg2186 {
            get {
                return ResourceManager.GetString("msg2186", resourceCulture);
            }
        }
        
        public static string msg2187 {
            get {
                return ResourceManager.GetString("msg2187", resourceCulture);
            }
        }
        
        public static string msg2188 {
            get {
                return ResourceManager.GetString("msg2188", resourceCulture);
            }
        }
        
        public static string msg2189 {
            get {
                return ResourceManager.GetString("msg2189", resourceCulture);
            }
        }
        
        public static string msg2190 {
            get {
                return ResourceManager.GetString("msg2190", resourceCulture);
            }
        }
        
        public static string msg2191 {
            get {
                return ResourceManager.GetString("msg2191", resourceCulture);
            }
        }
        
        public static string msg2192 {
            get {
                return ResourceManager.GetString("msg2192", resourceCulture);
            }
        }
        
        public static string msg2193 {
            get {
                return ResourceManager.GetString("msg2193", resourceCulture);
            }
        }
        
        public static string msg2194 {
            get {
                return ResourceManager.GetString("msg2194", resourceCulture);
            }
        }
        
        public static string msg2195 {
            get {
                return ResourceManager.GetString("msg2195", resourceCulture);
            }
        }
        
        public static string msg2196 {
            get {
                return ResourceManager.GetString("msg2196", resourceCulture);
            }
        }
        
        public static string msg2197 {
            get {
                return ResourceManager.GetString("msg2197", resourceCulture);
            }
        }
        
        public static string msg2198 {
            get {
                return ResourceManager.GetString("msg2198", resourceCulture);
            }
        }
        
        public static string msg2200 {
            get {
                return ResourceManager.GetString("msg2200", resourceCulture);
            }
        }
        
        public static string msg2201 {
            get {
                return ResourceManager.GetString("msg2201", resourceCulture);
            }
        }
        
        public static string msg2202 {
            get {
                return ResourceManager.GetString("msg2202", resourceCulture);
            }
        }
        
        public static string msg2203 {
            get {
                return ResourceManager.GetString("msg2203", resourceCulture);
            }
        }
        
        public static string msg2204 {
            get {
                return ResourceManager.GetString("msg2204", resourceCulture);
            }
        }
        
        public static string msg2205 {
            get {
                return ResourceManager.GetString("msg2205", resourceCulture);
            }
        }
        
        public static string msg2206 {
            get {
                return ResourceManager.GetString("msg2206", resourceCulture);
            }
        }
        
        public static string msg2207 {
            get {
                return ResourceManager.GetString("msg2207", resourceCulture);
            }
        }
        
        public static string msg2208 {
            get {
                return ResourceManager.GetString("msg2208", resourceCulture);
            }
        }
        
        public static string msg2209 {
            get {
                return ResourceManager.GetString("msg2209", resourceCulture);
            }
        }
        
        public static string msg2210 {
            get {
                return ResourceManager.GetString("msg2210", resourceCulture);
            }
        }
        
        public static string msg2211 {
            get {
                return ResourceManager.GetString("msg2211", resourceCulture);
            }
        }
        
        public static string msg2212 {
            get {
                return ResourceManager.GetString("msg2212", resourceCulture);
            }
        }
        
        public static string msg2213 {
            get {
                return ResourceManager.GetString("msg2213", resourceCulture);
            }
        }
        
        public static string msg2214 {
            get {
                return ResourceManager.GetString("msg2214", resourceCulture);
            }
        }
        
        public static string msg2215 {
            get {
                return ResourceManager.GetString("msg2215", resourceCulture);
            }
        }
        
        public static string msg2216 {
            get {
                return ResourceManager.GetString("msg2216", resourceCulture);
            }
        }
        
        public static string msg2217 {
            get {
                return ResourceManager.GetString("msg2217", resourceCulture);
            }
        }
        
        public static string msg2218 {
            get {
                return ResourceManager.GetString("msg2218", resourceCulture);
            }
        }
        
        public static string msg2219 {
            get {
                return ResourceManager.GetString("msg2219", resourceCulture);
            }
        }
        
        public static string msg2220 {
            get {
                return ResourceManager.GetString("msg2220", resourceCulture);
            }
        }
        
        public static string msg2221 {
            get {
                return ResourceManager.GetString("msg2221", resourceCulture);
            }
        }
        
        public static string msg2222 {
            get {
                return ResourceManager.GetString("msg2222", resourceCulture);
            }
        }
        
        public static string msg2223 {
            get {
                return ResourceManager.GetString("msg2223", resourceCulture);
            }
        }
        
        public static string msg2224 {
            get {
                return ResourceManager.GetString("msg2224", resourceCulture);
            }
        }
        
        public static string msg2225 {
            get {
                return ResourceManager.GetString("msg2225", resourceCulture);
            }
        }
        
        public static string msg2226 {
            get {
                return ResourceManager.GetString("msg2226", resourceCulture);
            }
        }
        
        public static string msg2227 {
            get {
                return ResourceManager.GetString("msg2227", resourceCulture);
            }
        }
        
        public static string msg2228 {
            get {
                return ResourceManager.GetString("msg2228", resourceCulture);
            }
        }
        
        public static string msg2229 {
            get {
                return ResourceManager.GetString("msg2229", resourceCulture);
            }
        }
        
        public static string msg2230 {
            get {
                return ResourceManager.GetString("msg2230", resourceCulture);
            }
        }
        
        public static string msg2231 {
            get {
                return ResourceManager.GetString("msg2231", resourceCulture);
            }
        }
        
        public static string msg2232 {
            get {
                return ResourceManager.GetString("msg2232", resourceCulture);
            }
        }
        
        public static string msg2233 {
            get {
                return ResourceManager.GetString("msg2233", resourceCulture);
            }
        }
        
        public static string msg2234 {
            get {
                return ResourceManager.GetString("msg2234", resourceCulture);
            }
        }
        
        public static string msg2235 {
            get {
                return ResourceManager.GetString("msg2235", resourceCulture);
            }
        }
        
        public static string msg2236 {
            get {
                return ResourceManager.GetString("msg2236", resourceCulture);
            }
        }
        
        public static string msg2237 {
            get {
                return ResourceManager.GetString("msg2237", resourceCulture);
            }
        }
        
        public static string msg2238 {
            get {
                return ResourceManager.GetString("msg2238", resourceCulture);
            }
        }
        
        public static string msg2239 {
            get {
                return ResourceManager.GetString("msg2239", resourceCulture);
            }
        }
        
        public static string msg2240 {
            get {
                return ResourceManager.GetString("msg2240", resourceCulture);
            }
        }
        
        public static string msg2241 {
            get {
                return ResourceManager.GetString("msg2241", resourceCulture);
            }
        }
        
        public static string msg2242 {
            get {
                return ResourceManager.GetString("msg2242", resourceCulture);
            }
        }
        
        public static string msg2243 {
            get {
                return ResourceManager.GetString("msg2243", resourceCulture);
            }
        }
        
        public static string msg2244 {
            get {
                return ResourceManager.GetString("msg2244", resourceCulture);
            }
        }
        
        public static string msg2246 {
            get {
                return ResourceManager.GetString("msg2246", resourceCulture);
            }
        }
        
        public static string msg2247 {
            get {
                return ResourceManager.GetString("msg2247", resourceCulture);
            }
        }
        
        public static string msg2248 {
            get {
                return ResourceManager.GetString("msg2248", resourceCulture);
            }
        }
        
        public static string msg2249 {
            get {
                return ResourceManager.GetString("msg2249", resourceCulture);
            }
        }
        
        public static string msg2250 {
            get {
                return ResourceManager.GetString("msg2250", resourceCulture);
            }
        }
        
        public static string msg2251 {
            get {
                return ResourceManager.GetString("msg2251", resourceCulture);
            }
        }
        
        public static string msg2252 {
            get {
                return ResourceManager.GetString("msg2252", resourceCulture);
            }
        }
        
        public static string msg2253 {
            get {
                return ResourceManager.GetString("msg2253", resourceCulture);
            }
        }
        
        public static string msg2254 {
            get {
                return ResourceManager.GetString("msg2254", resourceCulture);
            }
        }
        
        public static string msg2255 {
            get {
                return ResourceManager.GetString("msg2255", resourceCulture);
            }
        }
        
        public static string msg2256 {
            get {
                return ResourceManager.GetString("msg2256", resourceCulture);
            }
        }
        
        public static string msg2257 {
            get {
                return ResourceManager.GetString("msg2257", resourceCulture);
            }
        }
        
        public static string msg2258 {
            get {
                return ResourceManager.GetString("msg2258", resourceCulture);
            }
        }
        
        public static string msg2259 {
            get {
                return ResourceManager.GetString("msg2259", resourceCulture);
            }
        }
        
        public static string msg2260 {
            get {
                return ResourceManager.GetString("msg2260", resourceCulture);
            }
        }
        
        public static string msg2261 {
            get {
                return ResourceManager.GetString("msg2261", resourceCulture);
            }
        }
        
        public static string msg2262 {
            get {
                return ResourceManager.GetString("msg2262", resourceCulture);
            }
        }
        
        public static string msg2263 {
            get {
                return ResourceManager.GetString("msg2263", resourceCulture);
            }
        }
        
        public static string msg2264 {
            get {
                return ResourceManager.GetString("msg2264", resourceCulture);
            }
        }
        
        public static string msg2265 {
            get {
                return ResourceManager.GetString("msg2265", resourceCulture);
            }
        }
        
        public static string msg2266 {
            get {
                return ResourceManager.GetString("msg2266", resourceCulture);
            }
        }
        
        public static string msg2267 {
            get {
                return ResourceManager.GetString("msg2267", resourceCulture);
            }
        }
        
        public static string msg2268 {
            get {
                return ResourceManager.GetString("msg2268", resourceCulture);
            }
        }
        
        public static string msg2269 {
            get {
                return ResourceManager.GetString("msg2269", resourceCulture);
            }
        }
        
        public static string msg2270 {
            get {
                return ResourceManager.GetString("msg2270", resourceCulture);
            }
        }
        
        public static string msg2271 {
            get {
                return ResourceManager.GetString("msg2271", resourceCulture);
            }
        }
        
        public static string msg2272 {
            get {
                return ResourceManager.GetString("msg2272", resourceCulture);
            }
        }
        
        public static string msg2273 {
            get {
                return ResourceManager.GetString("msg2273", resourceCulture);
            }
        }
        
        public static string msg2274 {
            get {
                return ResourceManager.GetString("msg2274", resourceCulture);
            }
        }
        
        public static string msg2276 {
            get {
                return ResourceManager.GetString("msg2276", resourceCulture);
            }
        }
        
        public static string msg2277 {
            get {
                return ResourceManager.GetString("msg2277", resourceCulture);
            }
        }
        
        public static string msg2278 {
            get {
                return ResourceManager.GetString("msg2278", resourceCulture);
            }
        }
        
        public static string msg2279 {
            get {
                return ResourceManager.GetString("msg2279", resourceCulture);
            }
        }
        
        public static string msg2280 {
            get {
                return ResourceManager.GetString("msg2280", resourceCulture);
            }
        }
        
        public static string msg2281 {
            get {
                return ResourceManager.GetString("msg2281", resourceCulture);
            }
        }
        
        public static string msg2282 {
            get {
                return ResourceManager.GetString("msg2282", resourceCulture);
            }
        }
        
        public static string msg2285 {
            get {
                return ResourceManager.GetString("msg2285", resourceCulture);
            }
        }
        
        public static string msg2286 {
            get {
                return ResourceManager.GetString("msg2286", resourceCulture);
            }
        }
        
        public static string msg2287 {
            get {
                return ResourceManager.GetString("msg2287", resourceCulture);
            }
        }
        
        public static string msg2288 {
            get {
                return ResourceManager.GetString("msg2288", resourceCulture);
            }
        }
        
        public static string msg2289 {
            get {
                return ResourceManager.GetString("msg2289", resourceCulture);
            }
        }
        
        public static string msg2290 {
            get {
                return ResourceManager.GetString("msg2290", resourceCulture);
            }
        }
        
        public static string msg2291 {
            get {
                return ResourceManager.GetString("msg2291", resourceCulture);
            }
        }
        
        public static string msg2292 {
            get {
                return ResourceManager.GetString("msg2292", resourceCulture);
            }
        }
        
        public static string msg2293 {
            get {
                return ResourceManager.GetString("msg2293", resourceCulture);
            }
        }
        
        public static string msg2294 {
            get {
                return ResourceManager.GetString("msg2294", resourceCulture);
            }
        }
        
        public static string msg2295 {
            get {
                return ResourceManager.GetString("msg2295", resourceCulture);
            }
        }
        
        public static string msg2296 {
            get {
                return ResourceManager.GetString("msg2296", resourceCulture);
            }
        }
        
        public static string msg2297 {
            get {
                return ResourceManager.GetString("msg2297", resourceCulture);
            }
        }
        
        public static string msg2298 {
            get {
                return ResourceManager.GetString("msg2298", resourceCulture);
            }
        }
    }
}
