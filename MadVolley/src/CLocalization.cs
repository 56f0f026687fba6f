/*
 * Maps each ELocText or ELocTexure value to a string for a language by indexing a static
 * two-dimensional table: the rows follow the enum order and the columns are the language indices.
 * The one-argument overloads read CGame.m_eLanguage and forward to the two-argument ones, so every
 * lookup ends in one array access and nothing is cached. Column 0 holds the French entries and
 * column 1 the English ones. The texture table returns asset names such as "howtoplay_en" rather
 * than display text.
 */
namespace MadVolley
{
	/// <summary>
	/// Both tables are sized from the enum's Number member, and C# rejects an array initializer
	/// whose row count differs from the declared size. Adding an ELocText or ELocTexure value
	/// therefore needs a matching row at the same position. Entries are found only by position, so
	/// repeated strings such as "Retour"/"Back", "Points" or "Impossible de se connecter" sit in
	/// separate rows and must stay in place.
	/// </summary>
	public class CLocalization
	{
		/// <summary>
		/// Casts the text enum to a row index and the language enum to a column index. Both tables
		/// have exactly two columns, so any language whose integer value falls outside 0 to 1
		/// throws IndexOutOfRangeException. An out-of-range text value does the same.
		/// </summary>
		public static string GetLocText(ELocText a_eText, ELocLanguage a_eLanguage)
		{
			// For example, index (2, 1) reads the third row's second column, "Apply", while (2, 0)
			// gives "Appliquer".
			return s_aastrLocText[(int)a_eText, (int)a_eLanguage];
		}

		/// <summary>
		/// Shorthand for the common case of the game's current language.
		/// </summary>
		public static string GetLocText(ELocText a_eText)
		{
			// Because CGame.m_eLanguage is read on every call, a language change takes effect on
			// the next lookup without rebuilding anything.
			return GetLocText(a_eText, CGame.m_eLanguage);
		}

		/// <summary>
		/// Same lookup as GetLocText, but against the texture-name table. That table has three
		/// rows, so ELocTexure.Number must equal 3 for the initializer to compile.
		/// </summary>
		public static string GetLocTexture(ELocTexure a_eText, ELocLanguage a_eLanguage)
		{
			// For example, index (0, 0) yields "howtoplay_fr" and (0, 1) yields "howtoplay_en".
			// The language is encoded only as the name's suffix.
			return s_aastrLocTexture[(int)a_eText, (int)a_eLanguage];
		}

		/// <summary>
		/// Uses the game's current language, like the text overload.
		/// </summary>
		public static string GetLocTexture(ELocTexure a_eText)
		{
			return GetLocTexture(a_eText, CGame.m_eLanguage);
		}

		//! French vs. English
		private static string[,] s_aastrLocText = new string[(int)ELocText.Number, 2]
		{
			{"Sets", "Sets"},
			{"Points", "Points"},
			{"Appliquer", "Apply"},
			{"Oui", "On"},
			{"Non", "Off"},
			{"Vibration", "Vibration"},
			{"Musique", "Music"},
			{"Son", "Effects"},
			{"Joueur", "Player"},
			{"Joueurs", "Players"},
			{"Mode", "Mode"},

			{"Simple", "Single"},
			{"Double", "Double"},
			{"Points", "Points"},
			{"Manche", "Set"},
			{"Difficulté", "Difficulty"},
			{"Facile", "Easy"},
			{"Moyen", "Medium"},
			{"Difficile", "Hard"},
			{"Créer", "Create"},
			{"Joindre", "Join"},
			{"Terrain", "Field"},
			{"Plage", "Beach"},
			{"Neige", "Snow"},
			{"Jungle", "Jungle"},
			{"Ville", "City"},
			{"Aléatoire", "Random"},

			{"OK", "OK"},
			{"Score", "Score"},
			{"Coups gagnants", "Win points"},
			{"Fautes", "Errors"},
			{"Pouvoir", "Power"},
			{"Aces", "Aces"},
			{"Lets", "Lets"},
			{"Nom", "Name"},
			{"Parties", "Games"},
			{"Parties gagnées", "Games won"},
			{"Parties perdues", "Games lost"},
			{"Points marqués", "Points won"},
			{"Histoires terminées", "Story finished"},
			{"Tournois gagnés", "Tournament won"},

			{"Précision", "Accuracy"},
			{"Jongle", "Juggle"},
			{"Endurance", "Stamina"},
			{"Casse Briques", "Wall breaker"},
			{"Basket", "Basket"},

			{"Partie rapide", "Quick game"},
			{"Mode classique", "Classic mode"},
			{"Histoire", "Story"},
			{"Tournoi", "Tournament"},

			{"Ajouter un joueur", "Add player"},
			{"Supprimer un joueur", "Remove a player"},

			{"Jumpy : super saut\ndouble saut", "Jumpy : mega jump\ndouble jump"},
			{"Camera : inverse la camera\n ", "Camera : turn the camera\nupside down"},
			{"Canon : tire des missiles \nassome les adversaires", "Canon : fire missiles\nstun enemies"},
			{"Clock : arrête le temps\n ", "Clock : pause the time\n "},
			{"Windy : provoque une\ntempête", "Windy : provoke a\ntempest"},
			{"Glu : s'accroche au mur\nattrape la balle", "Glu : stick on walls\ncatch the ball"},
			{"Spy : se teleporte dans\n le camp adverse", "Spy : teleport to the\n enemy's side"},
			{"BatMan : smashe la balle\n ", "BatMan : smash the ball\n "},

			{"Retour", "Back"},
			{"Options", "Options"},
			{"Comment jouer", "How to play"},
			{"Recommencer", "Restart"},
			{"Quitter", "Quit"},

			{"Partie locale", "Local game"},
			{"Partie online", "Xbox live"},
			{"Mini-jeux", "Mini-games"},
			{"Statistiques", "Stats"},
			{"Aide & Options", "Help & Options"},
			{"Crédits", "Credits"},

			{"Statistiques", "Stats"},
			{"Options", "Options"},
			{"Crédits", "Credits"},
			{"Mini-Jeux", "Mini-Games"},
			{"Live", "Live"},

			{"Partie Locale", "Local Game"},
			{"Partie online", "Online game"},
			{"Configuration de la partie", "Game configuration"},
			{"Choix du personnage", "Character select"},
			{"Pause", "Pause"},
			{"Tournoi", "Tournament"},
			{"Aide & Options", "Help & Options"},

			{"Liste des Serveurs", "Server List"},
			{"Choix du Nombre de Joueurs", "Choose the Number of Players"},
			{"Choix de l'equipe", "Choose your team"},

			{"Appuie sur B pour utiliser ton\npouvoir quand ta jauge est pleine.", "Press B to use your power\nwhen the power is full."},
			{"Le score de la partie est affiché ici.", "Keep track of the score here."},
			{"Controle ton\npersonnage\n avec le stick\ngauche.\n\nAppuie sur A\npour sauter et\nlaisse appuyer\npour amplifier\nton saut.", "Control your\ncharacter\nusing the left\nstick.\n\nPress A to\njump and hold\nto jump\nhigher."},
			{"Touche la balle\npour commencer\nla partie.\n\nAttention, tu\nne peux toucher la\nballe que trois fois\nd affilé.\n\nTu perds aussi le\npoint si la balle\ntouche le sol\ndans ton camp.", "Touch the ball\nto start the\ngame.\n\nBeware you can\nonly touch the\nball three times\nin a row.\n\nYou also lose\nthe point if the\nball touches the\nground in your\nside."},

			{"Changer d'équipe", "Switch team"},
			{"Attrape les étoiles avec la balle.", "Catch the stars with the ball."},
			{"Jongle avec la balle en évitant les missiles.", "Juggle with the ball by avoiding missiles."},
			{"Tiens le plus longtemps possible contre l'adversaire.", "Survive as long as possible against the adversary."},
			{"Détruit les rangées de blocs avec la balle.", "Destroy all blocks with the ball."},
			{"Passe le maximum de balles dans l'anneau.", "Send as many balls as possible in the ring."},
			{"Envois la balle sur\nles étoiles pour\nles attraper", "Send the ball on\nthe stars to catch\nthem"},
			{"Jongle avec la balle\nAttention aux missiles\nAttrape les bonus", "Juggle with the ball\nAvoid the missiles\nCatch the bonuses"},
			{"Joues contre le Dark Hero\nle plus longtemps\npossible", "Play against the Dark Hero\nfor as long as\npossible"},
			{"Envois la balle sur\nles blocs pour les\ndétruire", "Send the ball on the\nblocks to destroy\nthem"},
			{"Passe le maximum de balles\ndans l'anneau\n ", "Send as many balls as\npossible in the rings\n "},

			{"Chargement...", "Loading..."},
			{"Bravo, vous avez terminé le mode histoire avec ", "Congratulation, you have completed the story mode with "},
			{"Acheter la version complète", "Buy full version"},
			{"Quart de finale", "Quarter-final"},
			{"Demi finale", "Semi-final"},
			{"Finale", "Final"},
			{"Match", "Match"},
			{"a gagné le tournoi.", "won the tournament."},
			{"Manette déconnectée", "Game Pad disconnected"},

			{"Equipe", "Team"},

			{"Langue", "Language"},
			{"Français", "French"},
			{"Anglais", "English"},
			{"Allemand", "German"},
			{"Espagnol", "Spanish"},
			{"Italien", "Italian"},

			{"appuie sur START", "press START"},

			{"Mode turbo", "Turbo Mode"},
			{"Achat impossible", "Impossible to buy"},
			{"Impossible d'acheter le jeu avec ce profil", "Impossible to buy the game using this profile"},
			{"Impossible de se connecter", "Impossible to connect"},
			{"Compte Live Gold requis", "Gold membership required"},
			{"Impossible de se connecter", "Impossible to connect"},
			{"Session invalide", "Invalid session"},
			{"Déconnection", "Deconnexion"},
			{"Session terminée", "Session ended"},
			{"Joueur déconnecté", "Player disconnected"},
			{"Un joueur s'est déconnecté", "A player is disconnected"},
			{"Nombre de joueurs incorrect", "Number of players incorrect"},
			{"Il faut 2 ou 4 joueurs", "Require 2 or 4 players"},
			{"joueurs maximum", "players maximum"},
			{"Il faut au moins un joueur", "One player minimum"},
			{"Veuillez connecter la manette", "Connect the pad"},
			{"joueur(s) connecté(s)", "player(s) connected"},
			{"Nom du Joueur", "Player Name"},
			{"Entre le nom du joueur", "Enter the player's name"},
			{"Présente", "Presents"},
			{"Finir le mode histoire pour débloquer", "Finish Story Mode to unlock"},
			{"Accepter", "Accept"},
			{"Retour", "Back"},
			{"Recommencer", "Restart"},
			{"Quitter", "Quit"},
			{"Inviter", "Invite"},
			{"Rafraîchir", "Refresh"},
			{"Rafraîchissement en cours...", "Refreshing..."},
			{"Quitter le jeu", "Quit to dashboard"},
		};

		//! French vs. English
		private static string[,] s_aastrLocTexture = new string[(int)ELocTexure.Number, 2]
		{
			{"howtoplay_fr", "howtoplay_en"},
			{"quit1_fr", "quit1_en"},
			{"quit2_fr", "quit2_en"},
		};
	}
}
