namespace DD.Resources.Strings {
    public partial class Default_aspx {
        
        public static string msg2886 {
            get {
                return ResourceManager.GetString("msg2886", resourceCulture);
            }
        }
        
        public static string msg2888 {
            get {
                return ResourceManager.GetString("msg2888", resourceCulture);
            }
        }
        
        public static string msg2889 {
            get {
                return ResourceManager.GetString("msg2889", resourceCulture);
            }
        }
        
        public static string msg2890 {
            get {
                return ResourceManager.GetString("msg2890", resourceCulture);
            }
        }
        
        public static string msg2891 {
            get {
                return ResourceManager.GetString("msg2891", resourceCulture);
            }
        }
        
        public static string msg2892 {
            get {
                return ResourceManager.GetString("msg2892", resourceCulture);
            }
        }
        
        public static string msg2893 {
            get {
                return ResourceManager.GetString("msg2893", resourceCulture);
            }
        }
        
        public static string msg2894 {
            get {
                return ResourceManager.GetString("msg2894", resourceCulture);
            }
        }
        
        public static string msg2895 {
            get {
                return ResourceManager.GetString("msg2895", resourceCulture);
            }
        }
        
        public static string msg2896 {
            get {
                return ResourceManager.GetString("msg2896", resourceCulture);
            }
        }
        
        public static string msg2897 {
            get {
                return ResourceManager.GetString("msg2897", resourceCulture);
            }
        }
        
        public static string msg2898 {
            get {
                return ResourceManager.GetString("msg2898", resourceCulture);
            }
        }
        
        public static string msg2899 {
            get {
                return ResourceManager.GetString("msg2899", resourceCulture);
            }
        }
        
        public static string msg2900 {
            get {
                return ResourceManager.GetString("msg2900", resourceCulture);
            }
        }
        
        public static string msg2901 {
            get {
                return ResourceManager.GetString("msg2901", resourceCulture);
            }
        }
        
        public static string msg2902 {
            get {
                return ResourceManager.GetString("msg2902", resourceCulture);
            }
        }
        
        public static string msg2903 {
            get {
                return ResourceManager.GetString("msg2903", resourceCulture);
            }
        }
        
        public static string msg2904 {
            get {
                return ResourceManager.GetString("msg2904", resourceCulture);
            }
        }
        
        public static string msg2905 {
            get {
                return ResourceManager.GetString("msg2905", resourceCulture);
            }
        }
        
        public static string msg2906 {
            get {
                return ResourceManager.GetString("msg2906", resourceCulture);
            }
        }
        
        public static string msg2907 {
            get {
                return ResourceManager.GetString("msg2907", resourceCulture);
            }
        }
        
        public static string msg2908 {
            get {
                return ResourceManager.GetString("msg2908", resourceCulture);
            }
        }
        
        public static string msg2909 {
            get {
                return ResourceManager.GetString("msg2909", resourceCulture);
            }
        }
        
        public static string msg2910 {
            get {
                return ResourceManager.GetString("msg2910", resourceCulture);
            }
        }
        
        public static string msg2911 {
            get {
                return ResourceManager.GetString("msg2911", resourceCulture);
            }
        }
        
        public static string msg2912 {
            get {
                return ResourceManager.GetString("msg2912", resourceCulture);
            }
        }
        
        public static string msg2913 {
            get {
                return ResourceManager.GetString("msg2913", resourceCulture);
            }
        }
        
        public static string msg2914 {
            get {
                return ResourceManager.GetString("msg2914", resourceCulture);
            }
        }
        
        public static string msg2915 {
            get {
                return ResourceManager.GetString("msg2915", resourceCulture);
            }
        }
        
        public static string msg2916 {
            get {
                return ResourceManager.GetString("msg2916", resourceCulture);
            }
        }
        
        public static string msg2917 {
            get {
                return ResourceManager.GetString("msg2917", resourceCulture);
            }
        }
        
        public static string msg2918 {
            get {
                return ResourceManager.GetString("msg2918", resourceCulture);
            }
        }
        
        public static string msg2919 {
            get {
                return ResourceManager.GetString("msg2919", resourceCulture);
            }
        }
        
        public static string msg2920 {
            get {
                return ResourceManager.GetString("msg2920", resourceCulture);
            }
        }
        
        public static string msg2921 {
            get {
                return ResourceManager.GetString("msg2921", resourceCulture);
            }
        }
        
        public static string msg2922 {
            get {
                return ResourceManager.GetString("msg2922", resourceCulture);
            }
        }
        
        public static string msg2923 {
            get {
                return ResourceManager.GetString("msg2923", resourceCulture);
            }
        }
        
        public static string msg2924 {
            get {
                return ResourceManager.GetString("msg2924", resourceCulture);
            }
        }
        
        public static string msg2925 {
            get {
                return ResourceManager.GetString("msg2925", resourceCulture);
            }
        }
        
        public static string msg2926 {
            get {
                return ResourceManager.GetString("msg2926", resourceCulture);
            }
        }
        
        public static string msg2927 {
            get {
                return ResourceManager.GetString("msg2927", resourceCulture);
            }
        }
        
        public static string msg2928 {
            get {
                return ResourceManager.GetString("msg2928", resourceCulture);
            }
        }
        
        public static string msg2929 {
            get {
                return ResourceManager.GetString("msg2929", resourceCulture);
            }
        }
        
        public static string msg2931 {
            get {
                return ResourceManager.GetString("msg2931", resourceCulture);
            }
        }
        
        public static string msg2932 {
            get {
                return ResourceManager.GetString("msg2932", resourceCulture);
            }
        }
        
        public static string msg2932_2 {
            get {
                return ResourceManager.GetString("msg2932-2", resourceCulture);
            }
        }
        
        public static string msg2933 {
            get {
                return ResourceManager.GetString("msg2933", resourceCulture);
            }
        }
        
        public static string msg2933_2 {
            get {
                return ResourceManager.GetString("msg2933-2", resourceCulture);
            }
        }
        
        public static string msg2934 {
            get {
                return ResourceManager.GetString("msg2934", resourceCulture);
            }
        }
        
        public static string msg2935 {
            get {
                return ResourceManager.GetString("msg2935", resourceCulture);
            }
        }
        
        public static string msg2937 {
            get {
                return ResourceManager.GetString("msg2937", resourceCulture);
            }
        }
        
        public static string msg2938 {
            get {
                return ResourceManager.GetString("msg2938", resourceCulture);
            }
        }
        
        public static string msg2939 {
            get {
                return ResourceManager.GetString("msg2939", resourceCulture);
            }
        }
        
        public static string msg2940 {
            get {
                return ResourceManager.GetString("msg2940", resourceCulture);
            }
        }
        
        public static string msg2941 {
            get {
                return ResourceManager.GetString("msg2941", resourceCulture);
            }
        }
        
        public static string msg2942 {
            get {
                return ResourceManager.GetString("msg2942", resourceCulture);
            }
        }
        
        public static string msg2943 {
            get {
                return ResourceManager.GetString("msg2943", resourceCulture);
            }
        }
        
        public static string msg2944 {
            get {
                return ResourceManager.GetString("msg2944", resourceCulture);
            }
        }
        
        public static string msg2945 {
            get {
                return ResourceManager.GetString("msg2945", resourceCulture);
            }
        }
        
        public static string msg2946 {
            get {
                return ResourceManager.GetString("msg2946", resourceCulture);
            }
        }
        
        public static string msg2947 {
            get {
                return ResourceManager.GetString("msg2947", resourceCulture);
            }
        }
        
        public static string msg2948 {
            get {
                return ResourceManager.GetString("msg2948", resourceCulture);
            }
        }
        
        public static string msg2949 {
            get {
                return ResourceManager.GetString("msg2949", resourceCulture);
            }
        }
        
        public static string msg2950 {
            get {
                return ResourceManager.GetString("msg2950", resourceCulture);
            }
        }
        
        public static string msg2951 {
            get {
                return ResourceManager.GetString("msg2951", resourceCulture);
            }
        }
        
        public static string msg2952 {
            get {
                return ResourceManager.GetString("msg2952", resourceCulture);
            }
        }
        
        public static string msg2953 {
            get {
                return ResourceManager.GetString("msg2953", resourceCulture);
            }
        }
        
        public static string msg2954 {
            get {
                return ResourceManager.GetString("msg2954", resourceCulture);
            }
        }
        
        public static string msg2955 {
            get {
                return ResourceManager.GetString("msg2955", resourceCulture);
            }
        }
        
        public static string msg2957 {
            get {
                return ResourceManager.GetString("msg2957", resourceCulture);
            }
        }
        
        public static string msg2958 {
            get {
                return ResourceManager.GetString("msg2958", resourceCulture);
            }
        }
        
        public static string msg2959 {
            get {
                return ResourceManager.GetString("msg2959", resourceCulture);
            }
        }
        
        public static string msg2960 {
            get {
                return ResourceManager.GetString("msg2960", resourceCulture);
            }
        }
        
        public static string msg2961 {
            get {
                return ResourceManager.GetString("msg2961", resourceCulture);
            }
        }
        
        public static string msg2962 {
            get {
                return ResourceManager.GetString("msg2962", resourceCulture);
            }
        }
        
        public static string msg2963 {
            get {
                return ResourceManager.GetString("msg2963", resourceCulture);
            }
        }
        
        public static string msg2964 {
            get {
                return ResourceManager.GetString("msg2964", resourceCulture);
            }
        }
        
        public static string msg2966 {
            get {
                return ResourceManager.GetString("msg2966", resourceCulture);
            }
        }
        
        public static string msg2967 {
            get {
                return ResourceManager.GetString("msg2967", resourceCulture);
            }
        }
        
        public static string msg2968 {
            get {
                return ResourceManager.GetString("msg2968", resourceCulture);
            }
        }
        
        public static string msg2969 {
            get {
                return ResourceManager.GetString("msg2969", resourceCulture);
            }
        }
        
        public static string msg2970 {
            get {
                return ResourceManager.GetString("msg2970", resourceCulture);
            }
        }
        
        public static string msg2971 {
            get {
                return ResourceManager.GetString("msg2971", resourceCulture);
            }
        }
        
        public static string msg2972 {
            get {
                return ResourceManager.GetString("msg2972", resourceCulture);
            }
        }
        
        public static string msg2973 {
            get {
                return ResourceManager.GetString("msg2973", resourceCulture);
            }
        }
        
        public static string msg2974 {
            get {
                return ResourceManager.GetString("msg2974", resourceCulture);
            }
        }
        
        public static string msg2977 {
            get {
                return ResourceManager.GetString("msg2977", resourceCulture);
            }
        }
        
        public static string msg2978 {
            get {
                return ResourceManager.GetString("msg2978", resourceCulture);
            }
        }
        
        public static string msg2979 {
            get {
                return ResourceManager.GetString("msg2979", resourceCulture);
            }
        }
        
        public static string msg2980 {
            get {
                return ResourceManager.GetString("msg2980", resourceCulture);
            }
        }
        
        public static string msg2981 {
            get {
                return ResourceManager.GetString("msg2981", resourceCulture);
            }
        }
        
        public static string msg2982 {
            get {
                return ResourceManager.GetString("msg2982", resourceCulture);
            }
        }
        
        public static string msg2983 {
            get {
                return ResourceManager.GetString("msg2983", resourceCulture);
            }
        }
        
        public static string msg2984 {
            get {
                return ResourceManager.GetString("msg2984", resourceCulture);
            }
        }
        
        public static string msg2985 {
            get {
                return ResourceManager.GetString("msg2985", resourceCulture);
            }
        }
        
        public static string msg2986 {
            get {
                return ResourceManager.GetString("msg2986", resourceCulture);
            }
        }
        
        public static string msg2987 {
            get {
                return ResourceManager.GetString("msg2987", resourceCulture);
            }
        }
        
        public static string msg2988 {
            get {
                return ResourceManager.GetString("msg2988", resourceCulture);
            }
        }
        
        public static string msg2989 {
            get {
                return ResourceManager.GetString("msg2989", resourceCulture);
            }
        }
        
        public static string msg2990 {
            get {
                return ResourceManager.GetString("msg2990", resourceCulture);
            }
        }
        
        public static string msg2991 {
            get {
                return ResourceManager.GetString("msg2991", resourceCulture);
            }
        }
        
        public static string msg2992 {
            get {
                return ResourceManager.GetString("msg2992", resourceCulture);
            }
        }
        
        public static string msg2993 {
            get {
                return ResourceManager.GetString("msg2993", resourceCulture);
            }
        }
        
        public static string msg2994 {
            get {
                return ResourceManager.GetString("msg2994", resourceCulture);
            }
        }
        
        public static string msg2995 {
            get {
                return ResourceManager.GetString("msg2995", resourceCulture);
            }
        }
        
        public static string msg2996 {
            get {
                return ResourceManager.GetString("msg2996", resourceCulture);
            }
        }
        
        public static string msg2997 {
            get {
                return ResourceManager.GetString("msg2997", resourceCulture);
            }
        }
        
        public static string msg2998 {
            get {
                return ResourceManager.GetString("msg2998", resourceCulture);
            }
        }
        
        public static string msg2999 {
            get {
                return ResourceManager.GetString("msg2999", resourceCulture);
            }
        }
        
        public static string msg3000 {
            get {
                return ResourceManager.GetString("msg3000", resourceCulture);
            }
        }
        
        public static string msg3001 {
            get {
                return ResourceManager.GetString("msg3001", resourceCulture);
            }
        }
        
        public static string msg3002 {
            get {
                return ResourceManager.GetString("msg3002", resourceCulture);
            }
        }
        
        public static string msg3003 {
            get {
                return ResourceManager.GetString("msg3003", resourceCulture);
            }
        }
        
        public static string msg3004 {
            get {
                return ResourceManager.GetString("msg3004", resourceCulture);
            }
        }
        
        public static string msg3005 {
            get {
                return ResourceManager.GetString("msg3005", resourceCulture);
            }
        }
        
        public static string msg3006 {
            get {
                return ResourceManager.GetString("msg3006", resourceCulture);
            }
        }
        
        public static string msg3007 {
            get {
                return ResourceManager.GetString("msg3007", resourceCulture);
            }
        }
        
        public static string msg3008 {
            get {
                return ResourceManager.GetString("msg3008", resourceCulture);
            }
        }
        
        public static string msg3009 {
            get {
                return ResourceManager.GetString("msg3009", resourceCulture);
            }
        }
        
        public static string msg3010 {
            get {
                return ResourceManager.GetString("msg3010", resourceCulture);
            }
        }
        
        public static string msg3011 {
            get {
                return ResourceManager.GetString("msg3011", resourceCulture);
            }
        }
        
        public static string msg3012 {
            get {
                return ResourceManager.GetString("msg3012", resourceCulture);
            }
        }
        
        public static string msg3013 {
            get {
                return ResourceManager.GetString("msg3013", resourceCulture);
            }
        }
        
        public static string msg3014 {
            get {
                return ResourceManager.GetString("msg3014", resourceCulture);
            }
        }
        
        public static string msg3015 {
            get {
                return ResourceManager.GetString("msg3015", resourceCulture);
            }
        }
        
        public static string msg3017 {
            get {
                return ResourceManager.GetString("msg3017", resourceCulture);
            }
        }
        
        public static string msg3018 {
            get {
                return ResourceManager.GetString("msg3018", resourceCulture);
            }
        }
        
        public static string msg3019 {
            get {
                return ResourceManager.GetString("msg3019", resourceCulture);
            }
        }
        
        public static string msg3020 {
            get {
                return ResourceManager.GetString("msg3020", resourceCulture);
            }
        }
        
        public static string msg3021 {
            get {
                return ResourceManager.GetString("msg3021", resourceCulture);
            }
        }
        
        public static string msg3022 {
            get {
                return ResourceManager.GetString("msg3022", resourceCulture);
            }
        }
        
        public static string msg3025 {
            get {
                return ResourceManager.GetString("msg3025", resourceCulture);
            }
        }
        
        public static string msg3026 {
            get {
                return ResourceManager.GetString("msg3026", resourceCulture);
            }
        }
        
        public static string msg3027 {
            get {
                return ResourceManager.GetString("msg3027", resourceCulture);
            }
        }
        
        public static string msg3028 {
            get {
                return ResourceManager.GetString("msg3028", resourceCulture);
            }
        }
        
        public static string msg3029 {
            get {
                return ResourceManager.GetString("msg3029", resourceCulture);
            }
        }
        
        public static string msg3030 {
            get {
                return ResourceManager.GetString("msg3030", resourceCulture);
            }
        }
        
        public static string msg3031 {
            get {
                return ResourceManager.GetString("msg3031", resourceCulture);
            }
        }
        
        public static string msg3032 {
            get {
                return ResourceManager.GetString("msg3032", resourceCulture);
            }
        }
        
        public static string msg3033 {
            get {
                return ResourceManager.GetString("msg3033", resourceCulture);
            }
        }
        
        public static string msg3034 {
            get {
                return ResourceManager.GetString("msg3034", resourceCulture);
            }
        }
        
        public static string msg3035 {
            get {
                return ResourceManager.GetString("msg3035", resourceCulture);
            }
        }
        
        public static string msg3036 {
            get {
                return ResourceManager.GetString("msg3036", resourceCulture);
            }
        }
        
        public static string msg3037 {
            get {
                return ResourceManager.GetString("msg3037", resourceCulture);
            }
        }
        
        public static string msg3038 {
            get {
                return ResourceManager.GetString("msg3038", resourceCulture);
            }
        }
        
        public static string msg3039 {
            get {
                return ResourceManager.GetString("msg3039", resourceCulture);
            }
        }
        
        public static string msg3041 {
            get {
                return ResourceManager.GetString("msg3041", resourceCulture);
            }
        }
        
        public static string msg3042 {
            get {
                return ResourceManager.GetString("msg3042", resourceCulture);
            }
        }
        
        public static string msg3043 {
            get {
                return ResourceManager.GetString("msg3043", resourceCulture);
            }
        }
        
        public static string msg3044 {
            get {
                return ResourceManager.GetString("msg3044", resourceCulture);
            }
        }
        
        public static string msg3045 {
            get {
                return ResourceManager.GetString("msg3045", resourceCulture);
            }
        }
        
        public static string msg3046 {
            get {
                return ResourceManager.GetString("msg3046", resourceCulture);
            }
        }
        
        public static string msg3047 {
            get {
                return ResourceManager.GetString("msg3047", resourceCulture);
            }
        }
        
        public static string msg3048 {
            get {
                return ResourceManager.GetString("msg3048", resourceCulture);
            }
        }
        
        public static string msg3049 {
            get {
                return ResourceManager.GetString("msg3049", resourceCulture);
            }
        }
        
        public static string msg3050 {
            get {
                return ResourceManager.GetString("msg3050", resourceCulture);
            }
        }
        
        public static string msg3051 {
            get {
                return ResourceManager.GetString("msg3051", resourceCulture);
            }
        }
        
        public static string msg3052 {
            get {
                return ResourceManager.GetString("msg3052", resourceCulture);
            }
        }
        
        public static string msg3053 {
            get {
                return ResourceManager.GetString("msg3053", resourceCulture);
            }
        }
        
        public static string msg3054 {
            get {
                return ResourceManager.GetString("msg3054", resourceCulture);
            }
        }
        
        public static string msg3055 {
            get {
                return ResourceManager.GetString("msg3055", resourceCulture);
            }
        }
        
        public static string msg3056 {
            get {
                return ResourceManager.GetString("msg3056", resourceCulture);
            }
        }
        
        public static string msg3057 {
            get {
                return ResourceManager.GetString("msg3057", resourceCulture);
            }
        }
        
        public static string msg3058 {
            get {
                return ResourceManager.GetString("msg3058", resourceCulture);
            }
        }
        
        public static string msg3059 {
            get {
                return ResourceManager.GetString("msg3059", resourceCulture);
            }
        }
        
        public static string msg3060 {
            get {
                return ResourceManager.GetString("msg3060", resourceCulture);
            }
        }
        
        public static string msg3061 {
            get {
                return ResourceManager.GetString("msg3061", resourceCulture);
            }
        }
        
        public static string msg3062 {
            get {
                return ResourceManager.GetString("msg3062", resourceCulture);
            }
        }
        
        public static string msg3063 {
            get {
                return ResourceManager.GetString("msg3063", resourceCulture);
            }
        }
        
        public static string msg3064 {
            get {
                return ResourceManager.GetString("msg3064", resourceCulture);
            }
        }
        
        public static string msg3065 {
            get {
                return ResourceManager.GetString("msg3065", resourceCulture);
            }
        }
        
        public static string msg3066 {
            get {
                return ResourceManager.GetString("msg3066", resourceCulture);
            }
        }
        
        public static string msg3067 {
            get {
                return ResourceManager.GetString("msg3067", resourceCulture);
            }
        }
        
        public static string msg3068 {
            get {
                return ResourceManager.GetString("msg3068", resourceCulture);
            }
        }
        
        public static string msg3069 {
            get {
                return ResourceManager.GetString("msg3069", resourceCulture);
            }
        }
        
        public static string msg3070 {
            get {
                return ResourceManager.GetString("msg3070", resourceCulture);
            }
        }
        
        public static string msg3071 {
            get {
                return ResourceManager.GetString("msg3071", resourceCulture);
            }
        }
        
        public static string msg3072 {
            get {
                return ResourceManager.GetString("msg3072", resourceCulture);
            }
        }
        
        public static string msg3073 {
            get {
                return ResourceManager.GetString("msg3073", resourceCulture);
            }
        }
        
        public static string msg3074 {
            get {
                return ResourceManager.GetString("msg3074", resourceCulture);
            }
        }
        
        public static string msg3075 {
            get {
                return ResourceManager.GetString("msg3075", resourceCulture);
            }
        }
        
        public static string msg3076 {
            get {
                return ResourceManager.GetString("msg3076", resourceCulture);
            }
        }
        
        public static string msg3077 {
            get {
                return ResourceManager.GetString("msg3077", resourceCulture);
            }
        }
        
        public static string msg3078 {
            get {
                return ResourceManager.GetString("msg3078", resourceCulture);
            }
        }
        
        public static string msg3079 {
            get {
                return ResourceManager.GetString("msg3079", resourceCulture);
            }
        }
        
        public static string msg3080 {
            get {
                return ResourceManager.GetString("msg3080", resourceCulture);
            }
        }
        
        public static string msg3081 {
            get {
                return ResourceManager.GetString("msg3081", resourceCulture);
            }
        }
        
        public static string msg3082 {
            get {
                return ResourceManager.GetString("msg3082", resourceCulture);
            }
        }
        
        public static string msg3083 {
            get {
                return ResourceManager.GetString("msg3083", resourceCulture);
            }
        }
        
        public static string msg3084 {
            get {
                return ResourceManager.GetString("msg3084", resourceCulture);
            }
        }
        
        public static string msg3085 {
            get {
                return ResourceManager.GetString("msg3085", resourceCulture);
            }
        }
        
        public static string msg3086 {
            get {
                return ResourceManager.GetString("msg3086", resourceCulture);
            }
        }
        
        public static string msg3087 {
            get {
                return ResourceManager.GetString("msg3087", resourceCulture);
            }
        }
        
        public static string msg3088 {
            get {
                return ResourceManager.GetString("msg3088", resourceCulture);
            }
        }
        
        public static string msg3089 {
            get {
                return ResourceManager.GetString("msg3089", resourceCulture);
            }
        }
        
        public static string msg3090 {
            get {
                return ResourceManager.GetString("msg3090", resourceCulture);
            }
        }
        
        public static string msg3091 {
            get {
                return ResourceManager.GetString("msg3091", resourceCulture);
            }
        }
        
        public static string msg3092 {
            get {
                return ResourceManager.GetString("msg3092", resourceCulture);
            }
        }
        
        public static string msg3093 {
            get {
                return ResourceManager.GetString("msg3093", resourceCulture);
            }
        }
        
        public static string msg3094 {
            get {
                return ResourceManager.GetString("msg3094", resourceCulture);
            }
        }
        
        public static string msg3095 {
            get {
                return ResourceManager.GetString("msg3095", resourceCulture);
            }
        }
        
        public static string msg3096 {
            get {
                return ResourceManager.GetString("msg3096", resourceCulture);
            }
        }
        
        public static string msg3097 {
            get {
                return ResourceManager.GetString("msg3097", resourceCulture);
            }
        }
        
        public static string msg3098 {
            get {
                return ResourceManager.GetString("msg3098", resourceCulture);
            }
        }
        
        public static string msg3100 {
            get {
                return ResourceManager.GetString("msg3100", resourceCulture);
            }
        }
        
        public static string msg3101 {
            get {
                return ResourceManager.GetString("msg3101", resourceCulture);
            }
        }
        
        public static string msg3102 {
            get {
                return ResourceManager.GetString("msg3102", resourceCulture);
            }
        }
        
        public static string msg3103 {
            get {
                return ResourceManager.GetString("msg3103", resourceCulture);
            }
        }
        
        public static string msg3104 {
            get {
                return ResourceManager.GetString("msg3104", resourceCulture);
            }
        }
        
        public static string msg3105 {
            get {
                return ResourceManager.GetString("msg3105", resourceCulture);
            }
        }
        
        public static string msg3106 {
            get {
                return ResourceManager.GetString("msg3106", resourceCulture);
            }
        }
        
        public static string msg3107 {
            get {
                return ResourceManager.GetString("msg3107", resourceCulture);
            }
        }
        
        public static string msg3108 {
            get {
                return ResourceManager.GetString("msg3108", resourceCulture);
            }
        }
        
        public static string msg3109 {
            get {
                return ResourceManager.GetString("msg3109", resourceCulture);
            }
        }
        
        public static string msg3110 {
            get {
                return ResourceManager.GetString("msg3110", resourceCulture);
            }
        }
        
        public static string msg3111 {
            get {
                return ResourceManager.GetString("msg3111", resourceCulture);
            }
        }
        
        public static string msg3112 {
            get {
                return ResourceManager.GetString("msg3112", resourceCulture);
            }
        }
        
        public static string msg3114 {
            get {
                return ResourceManager.GetString("msg3114", resourceCulture);
            }
        }
        
        public static string msg3115 {
            get {
                return ResourceManager.GetString("msg3115", resourceCulture);
            }
        }
        
        public static string msg3116 {
            get {
                return ResourceManager.GetString("msg3116", resourceCulture);
            }
        }
        
        public static string msg3117 {
            get {
                return ResourceManager.GetString("msg3117", resourceCulture);
            }
        }
        
        public static string msg3118 {
            get {
                return ResourceManager.GetString("msg3118", resourceCulture);
            }
        }
        
        public static string msg3119 {
            get {
                return ResourceManager.GetString("msg3119", resourceCulture);
            }
        }
        
        public static string msg3120 {
            get {
                return ResourceManager.GetString("msg3120", resourceCulture);
            }
        }
        
        public static string msg3121 {
            get {
                return ResourceManager.GetString("msg3121", resourceCulture);
            }
        }
        
        public static string msg3122 {
            get {
                return ResourceManager.GetString("msg3122", resourceCulture);
            }
        }
        
        public static string msg3123 {
            get {
                return ResourceManager.GetString("msg3123", resourceCulture);
            }
        }
        
        public static string msg3125 {
            get {
                return ResourceManager.GetString("msg3125", resourceCulture);
            }
        }
        
        public static string msg3126 {
            get {
                return ResourceManager.GetString("msg3126", resourceCulture);
            }
        }
        
        public static string msg3127 {
            get {
                return ResourceManager.GetString("msg3127", resourceCulture);
            }
        }
        
        public static string msg3128 {
            get {
                return ResourceManager.GetString("msg3128", resourceCulture);
            }
        }
        
        public static string msg3129 {
            get {
                return ResourceManager.GetString("msg3129", resourceCulture);
            }
        }
        
        public static string msg3130 {
            get {
                return ResourceManager.GetString("msg3130", resourceCulture);
            }
        }
        
        public static string msg3131 {
            get {
                return ResourceManager.GetString("msg3131", resourceCulture);
            }
        }
        
        public static string msg3132 {
            get {
                return ResourceManager.GetString("msg3132", resourceCulture);
            }
        }
        
        public static string msg3133 {
            get {
                return ResourceManager.GetString("msg3133", resourceCulture);
            }
        }
        
        public static string msg3134 {
            get {
                return ResourceManager.GetString("msg3134", resourceCulture);
            }
        }
        
        public static string msg3135 {
            get {
                return ResourceManager.GetString("msg3135", resourceCulture);
            }
        }
        
        public static string msg3136 {
            get {
                return ResourceManager.GetString("msg3136", resourceCulture);
            }
        }
        
        public static string msg3137 {
            get {
                return ResourceManager.GetString("msg3137", resourceCulture);
            }
        }
        
        public static string msg3138 {
            get {
                return ResourceManager.GetString("msg3138", resourceCulture);
            }
        }
        
        public static string msg3139 {
            get {
                return ResourceManager.GetString("msg3139", resourceCulture);
            }
        }
        
        public static string msg3140 {
            get {
                return ResourceManager.GetString("msg3140", resourceCulture);
            }
        }
        
        public static string msg3141 {
            get {
                return ResourceManager.GetString("msg3141", resourceCulture);
            }
        }
        
        public static string msg3142 {
            get {
                return ResourceManager.GetString("msg3142", resourceCulture);
            }
        }
        
        public static string msg3143 {
            get {
                return ResourceManager.GetString("msg3143", resourceCulture);
            }
        }
        
        public static string msg3144 {
            get {
                return ResourceManager.GetString("msg3144", resourceCulture);
            }
        }
        
        public static string msg3145 {
            get {
                return ResourceManager.GetString("msg3145", resourceCulture);
            }
        }
        
        public static string msg3146 {
            get {
                return ResourceManager.GetString("msg3146", resourceCulture);
            }
        }
        
        public static string msg3147 {
            get {
                return ResourceManager.GetString("msg3147", resourceCulture);
            }
        }
        
        public static string msg3148 {
            get {
                return ResourceManager.GetString("msg3148", resourceCulture);
            }
        }
        
        public static string msg3149 {
            get {
                return ResourceManager.GetString("msg3149", resourceCulture);
            }
        }
        
        public static string msg3150 {
            get {
                return ResourceManager.GetString("msg3150", resourceCulture);
            }
        }
        
        public static string msg3151 {
            get {
                return ResourceManager.GetString("msg3151", resourceCulture);
            }
        }
        
        public static string msg3152 {
            get {
                return ResourceManager.GetString("msg3152", resourceCulture);
            }
        }
        
        public static string msg3153 {
            get {
                return ResourceManager.GetString("msg3153", resourceCulture);
            }
        }
        
        public static string msg3154 {
            get {
                return ResourceManager.GetString("msg3154", resourceCulture);
            }
        }
        
        public static string msg3155 {
            get {
                return ResourceManager.GetString("msg3155", resourceCulture);
            }
        }
        
        public static string msg3156 {
            get {
                return ResourceManager.GetString("msg3156", resourceCulture);
            }
        }
        
        public static string msg3157 {
            get {
                return ResourceManager.GetString("msg3157", resourceCulture);
            }
        }
        
        public static string msg3158 {
            get {
                return ResourceManager.GetString("msg3158", resourceCulture);
            }
        }
        
        public static string msg3159 {
            get {
                return ResourceManager.GetString("msg3159", resourceCulture);
            }
        }
        
        public static string msg3160 {
            get {
                return ResourceManager.GetString("msg3160", resourceCulture);
            }
        }
        
        public static string msg3161 {
            get {
                return ResourceManager.GetString("msg3161", resourceCulture);
            }
        }
        
        public static string msg3162 {
            get {
                return ResourceManager.GetString("msg3162", resourceCulture);
            }
        }
        
        public static string msg3163 {
            get {
                return ResourceManager.GetString("msg3163", resourceCulture);
            }
        }
        
        public static string msg3164 {
            get {
                return ResourceManager.GetString("msg3164", resourceCulture);
            }
        }
        
        public static string msg3165 {
            get {
                return ResourceManager.GetString("msg3165", resourceCulture);
            }
        }
        
        public static string msg3166 {
            get {
                return ResourceManager.GetString("msg3166", resourceCulture);
            }
        }
        
        public static string msg3167 {
            get {
                return ResourceManager.GetString("msg3167", resourceCulture);
            }
        }
        
        public static string msg3168 {
            get {
                return ResourceManager.GetString("msg3168", resourceCulture);
            }
        }
        
        public static string msg3169 {
            get {
                return ResourceManager.GetString("msg3169", resourceCulture);
            }
        }
        
        public static string msg3170 {
            get {
                return ResourceManager.GetString("msg3170", resourceCulture);
            }
        }
        
        public static string msg3171 {
            get {
                return ResourceManager.GetString("msg3171", resourceCulture);
            }
        }
        
        public static string msg3172 {
            get {
                return ResourceManager.GetString("msg3172", resourceCulture);
            }
        }
        
        public static string msg3173 {
            get {
                return ResourceManager.GetString("msg3173", resourceCulture);
            }
        }
        
        public static string msg3174 {
            get {
                return ResourceManager.GetString("msg3174", resourceCulture);
            }
        }
        
        public static string msg3175 {
            get {
                return ResourceManager.GetString("msg3175", resourceCulture);
            }
        }
        
        public static string msg3176 {
            get {
                return ResourceManager.GetString("msg3176", resourceCulture);
            }
        }
    }
}
