/*
 * Holds two fixed pools of display-name strings and hands out one picked at random from either
 * pool. Both pools are public static arrays, so every caller shares them and sees any change made
 * to them. Each getter draws a fresh index with Unity's random generator on each call and reads
 * the array as it is at that moment. Calls are independent, so nothing stops the same name coming
 * back twice in a row. The in-array comments only group and number the entries and play no part in
 * the selection.
 */
using UnityEngine;

/// <summary>
/// A plain class rather than a MonoBehaviour, so it needs no GameObject; all of its members are
/// static and are used through the type name.
/// </summary>
public class AiNameList
{
	/// <summary>
	/// Public, static and not readonly, so other code can replace or edit the pool and change what
	/// the getter returns. The per-group "// n" counters restart in each group and are not array
	/// indices: the second entry of the second group sits at index 11, after the ten entries of the
	/// first group at indices 0 to 9. Entries are returned exactly as written, with no trimming, so
	/// the few that end in a space keep that space in the output.
	/// </summary>
	public static string[] femaleNames = new string[] {
// Cock-IT!, 100
"Oi", 			// 1
"Lina", 		// 2
"Ff", 			// 3
"Katie", 		// 4
"Tina", 		// 5
"Lol", 			// 6
"HHH", 			// 7
"Taemi", 		// 8
"NateB", 		// 9
"Leelon", 		// 10

// Mummy's Money!, 100
"Lynnie", 		// 1
"Koko", 		// 2
"Lovely", 		// 3
"Ev", 			// 4
"Gladnika", 	// 5
"Kendra", 		// 6
"Stella", 		// 7
"Marissa",		// 8
"Maddie", 		// 9
"Whila",		// 10

// Invasion!, 100
"Helma", 		// 1
"Jamie",		// 2
"Kelle",		// 3
"Lolazz",		// 4
"Safe",			// 5
"Lucineya",		// 6
"LJ Renne",		// 7
"Lisette",		// 8
"Rahil",		// 9
"Ko",			// 10

// Clinic!, 150
"Shawna",		// 1
"Jasmin",		// 2
"HAA",			// 3
"Andnia",		// 4
"Amber",		// 5
"Andaluci",		// 6
"MaryLee ",		// 7
"Gati",			// 8
"Gg",			// 9
"Killa",		// 10
"Rosa",			// 11
"Pam",			// 12
"Aalia",		// 13
"Chiara",		// 14
"Jessi",		// 15
"Hana",			// 16
"Tiffany",		// 17
"Janet",		// 18
"Alyssa",		// 19
"Melodyy",		// 20
"Mendi",		// 21
"Takia",		// 22
"May",			// 23
"Kathy",		// 24
"Sacha",		// 25
"Elizabe",		// 26
"Brionna ",		// 27
"Olly",			// 28
"Annie ma",		// 29
"Terry",		// 30

// Heat!, 150
"Jess_9",		// 1
"Lauren",		// 2
"Jules",		// 3
"Teresa",		// 4
"Kara",			// 5
"Gina",			// 6
"Juli",			// 7
"TaKia",		// 8
"Kio",			// 9
"Lauraaa",		// 10
"Gamma",		// 11
"Maya",			// 12
"Alexi",		// 13
"Lora",			// 14
"Toutou",		// 15
"Jacques",		// 16
"VALE",			// 17
"Seba",			// 18
"Nate",			// 19
"Rainbowj",		// 20
"Kkk",			// 21
"Mks",			// 22
"Ro",			// 23
"Anguscha",		// 24
"Vic",			// 25
"d1x",			// 26
"Nasya",		// 27

// More!
"Watte"			// Watte!

    };

	/// <summary>
	/// Built the same way as the female pool, with grouped entries and counters that restart per
	/// group, so the counters do not match indices. Some strings appear more than once, and each
	/// copy fills its own slot. A string listed twice in a pool of N entries is therefore drawn
	/// with probability 2/N rather than 1/N.
	/// </summary>
	public static string[] maleNames = new string[] {


// Cock-IT!, 97 + 3 more
"Soldier", 		// 1
"Daniel", 		// 2
"Jack", 		// 3
"Jay", 			// 4
"Mike", 		// 5
"Jon", 			// 6
"Motor t", 		// 7
"GM", 			// 8
"Dave", 		// 9
"Aj", 			// 10
"Mel", 			// 11
"Joel", 		// 12
"Andy", 		// 13
"Luca", 		// 14
"Gaha", 		// 15
"Ricky", 		// 16
"Max", 			// 17
"Ben", 			// 18
"Matty", 		// 19
"Ozgur", 		// 20
"Anton", 		// 21
"Gatos", 		// 22
"Snow", 		// 23
"Ale", 			// 24
"Erik", 		// 25
"Chris", 		// 26
"IMC", 			// 27
"Loen", 		// 28
"Richi", 		// 29
"R5", 			// 30
"Simplx", 		// 31
"Louie", 		// 32
"Legend", 		// 33
"Lust", 		// 34
"Vova", 		// 35
"Pater", 		// 36
"Two", 			// 37
"Raphi", 		// 38
"Bigfish", 		// 39
"CHIKIZ", 		// 40
"Neo", 			// 41
"Luisitoo", 	// 42
"Nhung Vo", 	// 43
"James", 		// 44
"Jacthe", 		// 45
"Patrick", 		// 46
"Joerg", 		// 47
"Mamabear", 	// 48
"Di", 			// 49
"KaaN", 		// 50
"Zues", 		// 51
"Marcel", 		// 52
"Donjuan", 		// 53
"Kris", 		// 54
"Dumdidum",		 // 55
"Yfghy", 		// 56
"Audi", 		// 57
"Nickdjla", 	// 58
"Tody", 		// 59
"Em", 			// 60
"Hhhh", 		// 61
"Kkkuut", 		// 62
"Satan", 		// 63
"Bully", 		// 64
"megajunk", 	// 65
"Tommytwn", 	// 66
"BigAl", 		// 67
"Ahmet",	 	// 68
"Prof Poo", 	// 69
"Orion", 		// 70
"Eun Joo", 		// 71
"Yosef", 		// 72
"Giusy",		// 73
"SkepticG", 	// 74
"Fredx", 		// 75
"Dennis K", 	// 76
"Emil Soe",		// 77
"Loupams", 		// 78
"Megamatr", 	// 79
"Jamil", 		// 80
"Havok", 		// 81
"Brian", 		// 82
"Khalil", 		// 83
"Olte", 		// 84
"Mohamed", 		// 85
"Hohbra", 		// 86
"Alba", 		// 87
"Miguel", 		// 88
"Cloud", 		// 89
"NATHAN", 		// 90
"Nicki", 		// 91
"Chrisfer", 	// 92	
"Ivar God", 	// 93
"Fudge", 		// 94
"Greg", 		// 95
"Truong", 		// 96
"Nezumi", 		// 97

// Cock! Harder, 3000
"Jojo", 		// 1
"Haya", 		// 2
"Ab",			// 3
"Alan",			// 4
"Ak", 			// 5
"Gazzatra",		// 6
"Neel", 		// 7
"Derek", 		// 8
"Morgan", 		// 9
"Rty", 			// 10
"Michael",		// 11
"Cloudar", 		// 12
"MrsBray", 		// 13
"Hello", 		// 14
"Elliot", 		// 15
"Zflo", 		// 16
"Kgkg", 		// 17
"Bj", 			// 18
"Saverio", 		// 19
"Dubeshi", 		// 20
"Shosha", 		// 21
"Msthang", 		// 22
"Shadow", 		// 23
"Champ", 		// 24
"Bobo", 		// 25
"Yuan", 		// 26
"Jake", 		// 27
"Martin", 		// 28
"Ted", 			// 29
"Boysters", 	// 30
"Hammood", 		// 31
"Teo", 			// 32
"Angy", 		// 33
"Chang", 		// 34
"Charles", 		// 35
"Leo", 			// 36
"DrAlaed", 		// 37
"HOrobOD", 		// 38
"Gggg", 		// 39
"Mr Bray", 		// 40
"Lee", 			// 41
"Will",			// 42
"Gigs",	 		// 43
"Hakan", 		// 44
"Abraham", 		// 45
"Gato", 		// 46
"Spaz", 		// 47
"Nomo", 		// 48
"Abhis", 		// 49
"Spax", 		// 50
"PLA7IN", 		// 51	
"jon",			// 52
"me",			// 53
"Bebo", 		// 54
"Putsch", 		// 55
"yoon", 		// 56
"Anthony", 		// 57
"Beboi", 		// 58
"Gueretty", 	// 59
"Gary", 		// 60
"Butugly", 		// 61
"Roodriy", 		// 62
"Arish", 		// 63
"Nivi", 		// 64
"Supri", 		// 65
"AMC Game", 	// 66
"Koehler", 		// 67
"Ddd", 			// 68
"Afam", 		// 69
"Bran", 		// 70
"Gingi", 		// 71
"HN", 			// 72
"Gl", 			// 73
"Brad", 		// 74
"Manuel", 		// 75
"Piero", 		// 76
"Dennis",		// 77
"Ahja", 		// 78
"Kevin", 		// 79
"Danny", 		// 80
"Yoloswag",		// 81
"Javed", 		// 82
"Hm", 			// 83
"Ste", 			// 84
"Map", 			// 85
"Game", 		// 86
"Awesomen",		// 87
"Habba", 		// 88
"Penis", 		// 89
"Pudding", 		// 90
"Sander", 		// 91
"Ciao", 		// 92
"Rickkert", 	// 93
"Tretre", 		// 94
"Lucky", 		// 95
"Bezzy", 		// 96
"Giertje", 		// 97
"Vanipuh", 		// 98
"Alkan", 		// 99
"Bigdaddy",		// 100
"Penisfot", 	// 101
"AP", 			// 102
"Gullu", 		// 103
"Bobby su", 	// 104
"Azul", 		// 105
"Haase", 		// 106
"Jo", 			// 107
"casrich", 		// 108
"is", 			// 109
"Tommy", 		// 110
"Joao", 		// 111
"Ihsan", 		// 112
"Jpal", 		// 113
"Jv", 			// 114
"Je boy s", 	// 115
"Ali GM", 		// 116
"FigMan", 		// 117
"FLY PCH", 		// 118
"PRO_SEXY", 	// 119
"The same", 	// 120
"Fujan", 		// 121
"Aambass", 		// 122
"Matt", 		// 123
"Hjjj",		 	// 124
"Rockman", 		// 125
"Scotty", 		// 126
"SpotX", 		// 127
"Docteur ", 	// 128
"Saso", 		// 129
"Coleman", 		// 130
"Isaac", 		// 131
"Bjork", 		// 132
"Tj", 			// 133
"Dan", 			// 134
"Laszlo", 		// 135
"Semih", 		// 136
"TY", 			// 137
"Stefano", 		// 138
"Tlynch96", 	// 139
"Mrs Bra", 		// 140
"Nour", 		// 141
"Moses", 		// 142
"Morimori", 	// 143
"Wyo", 			// 144
"Mom", 			// 145
"Nassir ", 		// 146
"Toto", 		// 147
"Victor", 		// 148
"Bobby", 		// 149
"Cody", 		// 150

// Mummy's Money!, 336
"Your mum", 	// 1
"Makoy", 		// 2
"Marins", 		// 3
"M7mad", 		// 4
"FleEht", 		// 5
"Salvo", 		// 6
"Giovanni", 	// 7
"Mikes ga", 	// 8
"Nando", 		// 9
"Cisco", 		// 10
"Smittien", 	// 11
"Lupe", 		// 12
"Haha", 		// 13
"Gun", 			// 14
"Spitzer", 		// 15
"Wing", 		// 16
"namnam", 		// 17
"Gfygt", 		// 18
"Dim", 			// 19
"AxON", 		// 20
"Barrios", 		// 21
"Shark", 		// 22
"Hercules", 	// 23
"Dick Mas", 	// 24
"Rocco", 		// 25
"Hipuli", 		// 26
"Rafchy ", 		// 27
"Butthole", 	// 28
"Krissh", 		// 29
"Alpo", 		// 30
"Robert", 		// 31
"TK", 			// 32
"Rick", 		// 33
"Yener", 		// 34
"Byron", 		// 35
"Sm", 			// 36
"Peter", 		// 37
"Ssac", 		// 38
"CIA", 			// 39
"Logan", 		// 40
"Jdjf", 		// 41
"Shaun", 		// 42
"Ssac", 		// 43
"Teeedott", 	// 44
"Jgh", 			// 45
"Felux", 		// 46
"Fitzi ", 		// 47
"Minh Pha", 	// 48
"Ch 5GS", 		// 49
"Scott", 		// 50
"Stoyko", 		// 51
"Rc", 			// 52
"David", 		// 53
"rpdlazld", 	// 54
"Raphael", 		// 55
"Weezy", 		// 56
"Erkan", 		// 57
"Sumsi", 		// 58
"Seg", 			// 59
"Nikson", 		// 60
"Michael", 		// 61
"Seb", 			// 62
"korean", 		// 63
"Kuong", 		// 64
"Kjd", 			// 65
"Caio", 		// 66
"Kilgharr", 	// 67
"Miko", 		// 68
"Djole", 		// 69
"Tanner", 		// 70
"Cain", 		// 71
"Siang", 		// 72
"Luke", 		// 73
"Tinivb", 		// 74
"Blakely", 		// 75
"Richard", 		// 76
"Huu", 			// 77
"No Name", 		// 78
"BuK lau", 		// 79
"Brooke", 		// 80
"MEOW", 		// 81
"Aik", 			// 82
"River", 		// 83
"boldboss", 	// 84
"ZALMAN"	, 	// 85
"Acme", 		// 86
"passing", 		// 87
"Chooga", 		// 88
"Jedirevan", 	// 89
"John_K", 		// 90
"Tashkent", 	// 91
"NORTHIII", 	// 92
"Mr.Nick", 		// 93
"Cr1stal", 		// 94
"costya", 		// 95
"Drunya", 		// 96
"IceRain", 		// 97
"I Tvoy", 		// 98
"kom555", 		// 99
"Zadok", 		// 100
"Alexey", 		// 101
"Andrew", 		// 102
"NFPOK", 		// 103
"GROMKI", 		// 104
"Hond1k", 		// 105
"Alymov", 		// 106
"Demon", 		// 107
"ccenzz", 		// 108
"Mike", 		// 109
"Voodoo", 		// 110
"Virus", 		// 111
"AlexGor",		// 112
"Carson" 		// 113


    };


	/// <summary>
	/// Each entry has the same chance of being picked. The array is read at call time, so assigning
	/// a new array to the field changes results at once.
	/// </summary>
	public static string GetRandomFemaleName() {
		// The int overload of Random.Range excludes its upper bound, so a length of 10 yields an
		// index from 0 to 9. An empty array gives Range(0,0), which returns 0, and indexing then
		// throws.
		return femaleNames [Random.Range (0, femaleNames.Length)];
	}

	/// <summary>
	/// Works the same way as the female getter, but over the male pool.
	/// </summary>
	public static string GetRandomMaleName() {
		// The index range is 0 to Length - 1, and duplicate entries raise the odds of their
		// string.
		return maleNames [Random.Range (0, maleNames.Length)];
	}
}
