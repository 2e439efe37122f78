/*
 * Converts one hand record, supplied as XML text, into a hand history object, serializes it as
 * UTF-8 and wraps the result in a PageDocument. Initialize parses the text, caches the table,
 * hand, events and game-info elements, reads the tournament, fast-fold and multiple-board flags,
 * and sets the initialized flag only for a complete hand whose product passes the registration
 * check. SetButtonElement may then supply a target seat for hero. BuildDocument builds a report
 * entry, then the general section, then one game holding players and rounds, and
 * CompleteHandHistory finishes it with shown cards, wins, bets, elimination, seat numbers and
 * raise totals. Parsing fills shared per-hand state (playersBySeat, shownCards, uncalledBets,
 * actionNumber, limitType) that the later steps read, so the call order matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NortaZa;
using NortaZa.iPoker.Model;
using Documents;
using NortaZa.Helpers;
using Formatting;
using Hv7TiffG7E34ljfZZNy;
using CommonServiceLocator;
using IdentityCaching;
using Messages;
using Action = NortaZa.iPoker.Model.Action;
using Log2 = Diagnostics2.Log2;
using LogSource = Errors.LogSource;
using RegistrationProduct = RegistrationState.RegistrationProduct;
using ReportEntry = EntryModels.ReportEntry;
using Street = HandHistories.Objects.Cards.Street;
using StringTable = Resources.StringTable;
namespace HandHistoryImport
{
	internal class HandHistoryConverter : ConverterBase
	{
		/// <summary>
		/// Sets the per-hand defaults and resolves the shared services through ServiceLocator, so
		/// those registrations must exist before an instance is created.
		/// </summary>
		public HandHistoryConverter()
		{
			// Numbering for created actions starts at 1. ParseAction, the straddle split in
			// CreateRounds and AddHeroFold all take numbers from this one counter.
			this.actionNumber = 1;
			// Placeholder size used until CreatePlayers reads the real seat count from the seats
			// element.
			this.maxSeats = 10;
			// Seat lookup keyed by table size, used only for BodogPoker output. Each inner map
			// takes a seat that has already been incremented to 1-based and returns the seat to
			// write. Example for size 6: seat 3 becomes 4 after the increment, and the map turns 4
			// into 6. Sizes with no entry here (5, 7 or 10) keep the incremented seat.
			this.seatMaps = new Dictionary<int, Dictionary<int, int>>
			{
				{
					2,
					new Dictionary<int, int>
					{
						{
							1,
							3
						},
						{
							2,
							8
						}
					}
				},
				{
					3,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							3
						},
						{
							3,
							5
						}
					}
				},
				{
					4,
					new Dictionary<int, int>
					{
						{
							1,
							2
						},
						{
							2,
							4
						},
						{
							3,
							7
						},
						{
							4,
							9
						}
					}
				},
				{
					6,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							3
						},
						{
							3,
							5
						},
						{
							4,
							6
						},
						{
							5,
							8
						},
						{
							6,
							10
						}
					}
				},
				{
					8,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							2
						},
						{
							3,
							4
						},
						{
							4,
							5
						},
						{
							5,
							6
						},
						{
							6,
							7
						},
						{
							7,
							9
						},
						{
							8,
							10
						}
					}
				},
				{
					9,
					new Dictionary<int, int>
					{
						{
							1,
							1
						},
						{
							2,
							2
						},
						{
							3,
							3
						},
						{
							4,
							4
						},
						{
							5,
							5
						},
						{
							6,
							6
						},
						{
							7,
							8
						},
						{
							8,
							9
						},
						{
							9,
							10
						}
					}
				}
			};
			DataBase data = AppSettings.GetDatabase();
			this.outputFormat = AppSettings.GetOutputFormat();
			this.handIdentityService = ServiceLocator.Current.GetInstance<IHandIdentityService>();
			this.textTransformer = ServiceLocator.Current.GetInstance<ITextTransformer>();
			this.shownCards = new Dictionary<int, string>();
			this.uncalledBets = new Dictionary<int, decimal>();
			// The table name resolver is picked by a service key built from both the configured
			// database and the output format, so both settings must be readable at construction.
			this.tableNameResolver = ServiceLocator.Current.GetInstance<ITableNameResolver>(ParserFactory.GetServiceKey(data, this.outputFormat));
		}

		public string HandId()
		{
			return this.handId;
		}

		private void SetHandId(string value)
		{
			this.handId = value;
		}

		/// <summary>
		/// Becomes true only when Initialize reaches its final branch. BuildDocument returns null
		/// while this is false.
		/// </summary>
		public bool IsInitialized()
		{
			return this.isInitialized;
		}

		private void SetInitialized(bool value)
		{
			this.isInitialized = value;
		}

		/// <summary>
		/// Exceptions raised here are caught and logged, not rethrown. After a failure
		/// IsInitialized returns the value it held before the call.
		/// </summary>
		public void Initialize(string xml)
		{
			try
			{
				// Malformed XML throws at this point and goes to the catch block below.
				XDocument doc = XDocument.Parse(xml);

				this.tableElement = XmlHelpers.FindElement(doc, StringTable.GetString(31314));
				this.handElement = XmlHelpers.FindElement(doc, StringTable.GetString(31342));
				this.eventsElement = XmlHelpers.FindElement(doc, StringTable.GetString(31364));
				// A hand element without this attribute, or with no hand element at all, throws
				// here and is handled by the catch block.
				this.SetHandId(this.handElement.Attribute(StringTable.GetString(29856)).Value);
				// A missing table element or type attribute means a cash game. The value is
				// compared with culture-invariant, case-insensitive rules.
				this.isTournament = (this.tableElement != null && this.tableElement.Attribute(StringTable.GetString(31382)) != null && this.tableElement.Attribute(StringTable.GetString(31382)).Value.Equals(StringTable.GetString(30068), StringComparison.InvariantCultureIgnoreCase));
				// Tournament and cash records keep their game settings under different
				// descendants, so every later attribute read on gameInfoElement depends on this
				// choice.
				this.gameInfoElement = (this.isTournament ? XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(31420)) : XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(31394)));
				// The fast-fold flag is read only for cash games. For tournaments it keeps its
				// default of false.
				if (!this.isTournament)
				{
					XAttribute fastFoldAttribute = this.gameInfoElement.Attribute(StringTable.GetString(31454));
					this.isFastFold = (fastFoldAttribute != null && fastFoldAttribute.Value.Equals(StringTable.GetString(2162), StringComparison.OrdinalIgnoreCase));
				}
				XAttribute boardsAttribute = this.gameInfoElement.Attribute(StringTable.GetString(31478));
				// The first attribute accepts either of two values. If it is absent or has neither
				// value, a second attribute is checked against the same value the fast-fold test
				// uses.
				this.hasMultipleBoards = (boardsAttribute != null && (boardsAttribute.Value.Equals(StringTable.GetString(31502), StringComparison.OrdinalIgnoreCase) || boardsAttribute.Value.Equals(StringTable.GetString(31542), StringComparison.OrdinalIgnoreCase)));
				if (!this.hasMultipleBoards)
				{
					XAttribute secondBoardsAttribute = this.gameInfoElement.Attribute(StringTable.GetString(31570));
					this.hasMultipleBoards = (secondBoardsAttribute != null && secondBoardsAttribute.Value.Equals(StringTable.GetString(2162), StringComparison.OrdinalIgnoreCase));
				}
				// IsHandComplete reads isFastFold, so this check must come after the flag is set.
				// The branches run in order: an incomplete hand is logged at info level, then the
				// tournament or cash registration check can block the hand with a warning.
				if (!this.IsHandComplete())
				{
					Log2.Info(LogSource.GetCurrentMethod(), string.Format(StringTable.GetString(31594), this.HandId()));
				}
				else if (this.isTournament && !FrmRegistration.ffKiMpONgh(RegistrationProduct.Tournaments))
				{
					Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(31698));
				}
				else if (!this.isTournament && !FrmRegistration.ffKiMpONgh(RegistrationProduct.Cash))
				{
					Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(31798));
				}
				else
				{
					this.SetInitialized(true);
				}
			}
			catch (Exception ex)
			{
				Log2.Error(LogSource.GetCurrentMethod(), this, StringTable.GetString(31886), ex);
			}
		}

		/// <summary>
		/// Optional input. RotateSeats runs only when this is set, and it must be set before
		/// BuildDocument to have any effect.
		/// </summary>
		public void SetButtonElement(XElement buttonElement)
		{
			this.buttonElement = buttonElement;
		}

		/// <summary>
		/// Returns null when the converter is not initialized or when any build step throws.
		/// Exceptions are logged rather than passed on.
		/// </summary>
		public PageDocument BuildDocument()
		{
			if (!this.IsInitialized())
			{
				return null;
			}
			try
			{
				// The report entry must exist before CreateHandHistory runs, because the session
				// code, the table name and the identity registration all read it.
				this.reportEntry = this.CreateReportEntry();
				HandHistory handHistoryObject = this.CreateHandHistory();
				this.CompleteHandHistory(handHistoryObject);
				string content = HandHistorySerializer.Serialize(handHistoryObject, Encoding.UTF8);
				PageDocument pageDocument = new PageDocument();
				pageDocument.SetContent(content);
				pageDocument.SetTitle(this.GetFileTitle(handHistoryObject));
				pageDocument.SetName(this.tableElement.Attribute(StringTable.GetString(32010)).Value);
				// heroEliminated is set during CompleteHandHistory, so this read has to come after
				// that call.
				pageDocument.SetNeedsTransform(this.heroEliminated);
				pageDocument.SetSyncTitle(handHistoryObject.General.IsWindfall);
				// The first game's numeric code becomes the article id. It is null when there is
				// no game.
				pageDocument.SetArticleId(handHistoryObject.Games.FirstOrDefault()?.GameCode.ToString());
				// maxSeats holds the seat count parsed in CreatePlayers by this point, not the
				// constructor's placeholder.
				pageDocument.SetRevision(this.maxSeats);
				return pageDocument;
			}
			catch (Exception ex)
			{
				Log2.Error(LogSource.GetCurrentMethod(), this, StringTable.GetString(32018), ex);
				return null;
			}
		}

		private void CompleteHandHistory(HandHistory handHistory)
		{
			Game game = handHistory.Games.FirstOrDefault();
			// Round 1 is the pocket-cards round that CreateRounds adds when the first pocket event
			// is read. Cards revealed later during play replace the pocket value for that seat.
			foreach (Cards pocketCards in game.Rounds.FirstOrDefault(r => r.No == 1).Cards)
			{
				if (this.shownCards.ContainsKey(pocketCards.Seat))
				{
					pocketCards.Value = this.shownCards[pocketCards.Seat];
				}
			}
			// Win amounts come from descendants of result elements and are added per seat, so a
			// seat listed more than once accumulates every amount. Seats that are not seated
			// players are skipped.
			foreach (XElement winElement in this.eventsElement.Elements(StringTable.GetString(32070)).Descendants(StringTable.GetString(32088)))
			{
				int seat = int.Parse(winElement.Attribute(StringTable.GetString(32104)).Value);
				decimal win = decimal.Parse(winElement.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
				if (this.playersBySeat.ContainsKey(seat))
				{
					this.playersBySeat[seat].Win += win;
				}
			}
			// Groups every action across all rounds by seat, so each group spans the whole hand.
			var actionsBySeat = (from a in game.Rounds.SelectMany(r => r.Actions)
			group a by a.SeatNumber into g
			select new
			{
				Seat = g.Key,
				Actions = g.ToArray()
			}).ToArray();
			List<Player> bustedPlayers = new List<Player>();
			foreach (var seatActions in actionsBySeat)
			{
				// The sum runs before AdjustRaiseAmounts, so RaiseTo amounts are still increments
				// and the total equals what the seat put in. Dead money is already part of Sum for
				// every type except Straddle.
				decimal bet = seatActions.Actions.Sum(a => a.Sum);
				this.playersBySeat[seatActions.Seat].Bet = bet;
				// Tournament elimination test: the seat committed a nonzero amount equal to its
				// starting chips and won nothing. Example: chips 500, bet 500, win 0 marks that
				// seat busted. Uncalled amounts are not subtracted from the bet.
				if (this.isTournament && !this.heroEliminated && this.playersBySeat[seatActions.Seat].Bet != 0m && this.playersBySeat[seatActions.Seat].Bet == this.playersBySeat[seatActions.Seat].Chips && this.playersBySeat[seatActions.Seat].Win == 0m)
				{
					if (this.playersBySeat[seatActions.Seat].IsHero)
					{
						this.heroEliminated = true;
					}
					else
					{
						bustedPlayers.Add(this.playersBySeat[seatActions.Seat]);
					}
				}
			}
			// AddHeroFold compares Bet values, so it must run after the loop above has filled
			// them.
			if (this.isFastFold)
			{
				this.AddHeroFold(game);
			}
			// Example: four players, three others busted, leaves one, so the flag is set. The test
			// counts players, not which player remains.
			if (this.isTournament && !this.heroEliminated && this.playersBySeat.Count - bustedPlayers.Count == 1)
			{
				this.heroEliminated = true;
			}
			// Rotation works on the seat values read from the XML. The increment below then shifts
			// every seat up by one, matching the seat + 1 used for fallback names in
			// CreatePlayers.
			this.RotateSeats(game.General.Players);
			foreach (Player player in game.General.Players)
			{
				if (player.IsHero)
				{
					// Replaces the configured hero name set in CreateGeneral with the seated
					// hero's name when a hero is present.
					handHistory.General.Nickname = player.Name;
				}
				player.Seat++;
				// Only Player.Seat changes here. Action.SeatNumber and Cards.Seat keep the values
				// read from the XML, and the playersBySeat keys stay the original seats.
				if (this.outputFormat == OutputFormat.BodogPoker && this.seatMaps.ContainsKey(this.maxSeats))
				{
					player.Seat = this.seatMaps[this.maxSeats][player.Seat];
				}
			}
			// Cash-game type strings get two extra values from the game-type element, combined by
			// a format string.
			if (!this.isTournament)
			{
				XElement gameTypeElement = XmlHelpers.GetDescendant(this.tableElement, StringTable.GetString(32132));
				string firstExtension = gameTypeElement.Attribute(StringTable.GetString(32156)).Value;
				string secondExtension = gameTypeElement.Attribute(StringTable.GetString(32180)).Value;
				handHistory.General.GameType = string.Format(StringTable.GetString(32206), handHistory.General.GameType, firstExtension, secondExtension);
			}
			// Runs last, because the bet totals above depend on raise amounts still being
			// increments.
			this.AdjustRaiseAmounts(game.Rounds);
		}

		/// <summary>
		/// Scans only direct children of the events element. A hand with no pocket event is never
		/// complete. A hand with pocket cards but no result element counts as complete only for
		/// fast-fold tables.
		/// </summary>
		private bool IsHandComplete()
		{
			bool hasCards = false;
			bool hasResult = false;
			foreach (XElement node in this.eventsElement.Nodes())
			{
				if (node.Name.LocalName.Equals(StringTable.GetString(32236), StringComparison.OrdinalIgnoreCase))
				{
					hasCards = true;
				}
				if (node.Name.LocalName.Equals(StringTable.GetString(32254), StringComparison.OrdinalIgnoreCase) || node.Name.LocalName.Equals(StringTable.GetString(32070), StringComparison.OrdinalIgnoreCase))
				{
					hasResult = true;
				}
			}
			if (hasCards && !hasResult)
			{
				return this.isFastFold;
			}
			return hasCards && hasResult;
		}

		private ReportEntry CreateReportEntry()
		{
			string keyText = string.Empty;
			ReportEntry result = new ReportEntry();
			if (this.isTournament)
			{
				XAttribute keyAttribute = this.handElement.Attribute(StringTable.GetString(32272));
				if (keyAttribute != null)
				{
					// Keys shorter than 17 characters are kept whole. Longer keys keep their last
					// 16 characters, so a 20-character key keeps characters 4 to 19.
					keyText = ((keyAttribute.Value.Length < 17) ? keyAttribute.Value : keyAttribute.Value.Substring(keyAttribute.Value.Length - 16));
				}
				result.SetEntryDescription(this.gameInfoElement.Attribute(StringTable.GetString(30116)).Value);
				result.SetEntryNotes(this.gameInfoElement.Attribute(StringTable.GetString(31382)).Value);
				// The footer, cache lookup and display name are all skipped when the hand has no
				// tournament-id element, which leaves the display name unset.
				XElement tournamentIdElement = XmlHelpers.FindDescendant(this.handElement, StringTable.GetString(32294));
				if (tournamentIdElement != null)
				{
					result.SetEntryFooter(tournamentIdElement.Attribute(StringTable.GetString(32326)).Value);
					string totalBuyIn = this.gameInfoElement.Attribute(StringTable.GetString(32348))?.Value;
					string tableKind = this.gameInfoElement.Attribute(StringTable.GetString(31382))?.Value;
					// The cache is searched by description, footer and total buy-in. When a match
					// carries the attribute, its numeric id becomes the display name.
					XElement cachedTournament = ServiceLocator.Current.GetInstance<CacheBase>().FindTournament(result.GetEntryDescription(), result.GetEntryFooter(), totalBuyIn);
					if (cachedTournament != null && cachedTournament.Attribute(StringTable.GetString(32010)) != null)
					{
						result.SetDisplayName(this.handIdentityService.GetNumericId(cachedTournament.Attribute(StringTable.GetString(32010)).Value).ToString());
					}
					else if (!string.IsNullOrEmpty(tableKind) && !tableKind.Equals(StringTable.GetString(32362), StringComparison.OrdinalIgnoreCase))
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, StringTable.GetString(32404) + result.GetEntryDescription() + StringTable.GetString(32470) + result.GetEntryFooter() + StringTable.GetString(4660) + totalBuyIn + StringTable.GetString(32480));
					}
				}
			}
			// Cash games, and tournaments without a usable key attribute, fall back to the table's
			// attribute as the source of the numeric key.
			if (string.IsNullOrEmpty(keyText))
			{
				keyText = this.tableElement.Attribute(StringTable.GetString(32010)).Value;
			}
			result.SetEntryKey(this.handIdentityService.GetNumericId(keyText).ToString());
			result.SetEntryTitle(this.GetTableTitle());
			if (this.isTournament)
			{
				ReportEntry existingEntry = this.handIdentityService.FindKey(result);
				// If the service already has an entry whose display name differs, the stored value
				// replaces the new one. This keeps hands already written under the same value.
				if (existingEntry != null && existingEntry.GetDisplayName() != result.GetDisplayName())
				{
					Log2.Warn(LogSource.GetCurrentMethod(), this, string.Concat(new string[]
					{
						StringTable.GetString(32486),
						result.GetDisplayName(),
						StringTable.GetString(32540),
						result.GetEntryDescription(),
						StringTable.GetString(32470),
						result.GetEntryFooter(),
						StringTable.GetString(4660),
						result.GetEntryTitle(),
						StringTable.GetString(32582),
						existingEntry.GetDisplayName(),
						StringTable.GetString(32636)
					}));
					result.SetDisplayName(existingEntry.GetDisplayName());
				}
			}
			// For tournaments the display name may now come from the identity service rather than
			// the cache.
			return result;
		}

		/// <summary>
		/// Builds the general section before the game, so CreateGeneral sees reportEntry but not
		/// playersBySeat, which CreateGame fills later.
		/// </summary>
		private HandHistory CreateHandHistory()
		{
			General general = this.CreateGeneral();
			List<Game> games = new List<Game>
			{
				this.CreateGame()
			};
			return new HandHistory
			{
				SessionCode = this.reportEntry.GetEntryKey(),
				General = general,
				Games = games
			};
		}

		/// <summary>
		/// Both buy-in strings start at the same default and stay there for cash games and for
		/// tournaments where no buy-in source is found.
		/// </summary>
		private General CreateGeneral()
		{
			string buyIn = StringTable.GetString(32668);
			string totalBuyIn = StringTable.GetString(32668);
			string tournamentName = this.GetTournamentName();
			string tableName = this.tableNameResolver.FormatEntry(this.reportEntry);
			// Currency is always USD, and uncalled-bet handling is switched on for every hand.
			General general = new General
			{
				UncalledBetEnabled = true,
				Mode = StringTable.GetString(32674),
				GameType = this.GetGameType(),
				TableName = tableName,
				StartDate = this.GetStartDate(),
				Duration = StringTable.GetString(32686),
				Nickname = AppSettings.GetHeroName(),
				BuyIn = buyIn,
				Currency = Currency.USD,
				TotalBuyIn = totalBuyIn
			};
			if (this.isTournament)
			{
				// The component buy-in is computed only when the total and fee attributes are both
				// present. Otherwise the cache lookup by tournament name is tried.
				if (this.gameInfoElement.Attribute(StringTable.GetString(32348)) != null && this.gameInfoElement.Attribute(StringTable.GetString(32696)) != null)
				{
					string feeText = this.gameInfoElement.Attribute(StringTable.GetString(32696)).Value;
					decimal totalAmount;
					// A failed TryParse leaves its output at zero, so an unreadable total or fee
					// counts as 0 in the arithmetic below.
					decimal.TryParse(this.gameInfoElement.Attribute(StringTable.GetString(32348)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture, out totalAmount);
					decimal fee;
					decimal.TryParse(feeText, NumberStyles.Currency, CultureInfo.InvariantCulture, out fee);
					// Example: total 11 and fee 1 give a buy-in of 10.
					decimal buyInAmount = totalAmount - fee;
					decimal thirdAmount;
					// A third nonzero component is parsed with Number, not Currency, style.
					// Example: total 11, fee 1 and third 5 give buy-in 5 and a three-part string.
					if (this.gameInfoElement.Attribute(StringTable.GetString(32706)) != null && decimal.TryParse(this.gameInfoElement.Attribute(StringTable.GetString(32706)).Value, NumberStyles.Number, CultureInfo.InvariantCulture, out thirdAmount) && thirdAmount != 0m)
					{
						buyInAmount -= thirdAmount;
						buyIn = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32732), new object[]
						{
							buyInAmount,
							thirdAmount,
							fee
						});
					}
					else
					{
						buyIn = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32764), buyInAmount, fee);
					}
					totalBuyIn = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32786), totalAmount);
				}
				else if (!string.IsNullOrEmpty(tournamentName))
				{
					// Fallback lookup by tournament name only. Each missing cached attribute
					// becomes the default string, and an unparsable cached total is also reset to
					// the default.
					XElement cachedTournament = ServiceLocator.Current.GetInstance<CacheBase>().FindTournament(tournamentName, null, null);
					if (cachedTournament != null)
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, string.Concat(new string[]
						{
							StringTable.GetString(32798),
							this.reportEntry.GetEntryDescription(),
							StringTable.GetString(32854),
							this.reportEntry.GetEntryTitle(),
							StringTable.GetString(32854),
							this.reportEntry.GetDisplayName(),
							StringTable.GetString(32866)
						}));
						string cachedBuyIn = cachedTournament.Attribute(StringTable.GetString(32944))?.Value ?? StringTable.GetString(32668);
						string cachedFee = cachedTournament.Attribute(StringTable.GetString(32696))?.Value ?? StringTable.GetString(32668);
						string cachedTotal = cachedTournament.Attribute(StringTable.GetString(32348))?.Value ?? StringTable.GetString(32668);
						decimal parsedTotal;
						if (!decimal.TryParse(cachedTotal, NumberStyles.Currency, CultureInfo.InvariantCulture, out parsedTotal))
						{
							cachedTotal = StringTable.GetString(32668);
						}
						buyIn = string.Format(StringTable.GetString(32764), cachedBuyIn, cachedFee);
						totalBuyIn = string.Format(StringTable.GetString(32786), cachedTotal);
					}
				}
				general.TournamentName = tournamentName;
				// Falls back to the entry key when no display name was set.
				general.TournamentCode = (this.reportEntry.GetDisplayName() ?? this.reportEntry.GetEntryKey());
				general.BuyIn = buyIn;
				general.TotalBuyIn = totalBuyIn;
				// tournamentName is non-null in this branch because GetTournamentName returns the
				// attribute value for tournaments. The substring test ignores case.
				general.IsWindfall = (tournamentName.IndexOf(StringTable.GetString(32964), StringComparison.OrdinalIgnoreCase) >= 0);
				// The prize pool is written only when its element and attribute both exist, and
				// the raw attribute text is passed to the format.
				XElement prizePoolElement = XmlHelpers.FindDescendant(this.handElement, StringTable.GetString(32984));
				if (prizePoolElement != null && prizePoolElement.Attribute(StringTable.GetString(33006)) != null)
				{
					general.TotalPrizePool = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(32786), prizePoolElement.Attribute(StringTable.GetString(33006)).Value);
				}
			}
			return general;
		}

		/// <summary>
		/// A hand id that does not parse as an unsigned 64-bit number throws, and BuildDocument
		/// catches it and returns null.
		/// </summary>
		private NortaZa.iPoker.Model.Game CreateGame()
		{
			ulong number;
			if (!ulong.TryParse(this.handElement.Attribute(StringTable.GetString(29856)).Value, out number))
			{
				throw new InvalidOperationException(string.Format(StringTable.GetString(33028), this.handElement.Attribute(StringTable.GetString(29856)).Value));
			}
			// Registers the hand number under the report entry before the game is built.
			this.handIdentityService.AddId(this.reportEntry, number);
			// Object initializers run in order, so CreateGameGeneral, and with it CreatePlayers,
			// fills playersBySeat before CreateRounds looks up player names.
			return new NortaZa.iPoker.Model.Game
			{
				GameCode = number,
				General = this.CreateGameGeneral(),
				Rounds = this.CreateRounds()
			};
		}

		/// <summary>
		/// The start attribute is read as Unix seconds and shifted by the configured offset.
		/// GetStartDate repeats the same conversion for the general section.
		/// </summary>
		private GameGeneral CreateGameGeneral()
		{
			string startText = this.handElement.Attribute(StringTable.GetString(33102)).Value;
			long startSeconds;
			if (!long.TryParse(startText, out startSeconds))
			{
				throw new InvalidOperationException(string.Format(StringTable.GetString(33126), startText));
			}
			return new GameGeneral
			{
				StartDate = this.ApplyTimeZone(UnixTimeConverter.ToDateTime(startSeconds)),
				Players = this.CreatePlayers()
			};
		}

		/// <summary>
		/// Round 0 collects actions that come before the pocket-cards event, such as antes and
		/// blinds. Each pocket or board event opens a new round with the next number, and later
		/// actions attach to the newest round.
		/// </summary>
		private List<Round> CreateRounds()
		{
			List<Round> rounds = new List<Round>();
			int roundNumber = 0;
			Round round = new Round
			{
				No = roundNumber++,
				Actions = new List<Action>()
			};
			rounds.Add(round);
			// Tracks the furthest board street seen. The comparisons below rely on the Street
			// enum's declared order.
			Street street = Street.Preflop;
			foreach (XElement eventElement in this.eventsElement.Nodes())
			{
				if (eventElement.Name.LocalName.Equals(StringTable.GetString(33196)))
				{
					// Pocket cards are taken once. A pocket event after round 0 is logged and
					// ignored.
					if (round.No > 0)
					{
						Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33224), street));
					}
					else
					{
						// One Cards entry per seat element, ordered by seat. Card texts are
						// joined, transformed, then one substring is replaced. Names come from
						// playersBySeat, so every listed seat must be a seated player.
						List<Cards> cards = (from seatElement in eventElement.Descendants(StringTable.GetString(33322))
						select new
						{
							seatElement = seatElement,
							seat = int.Parse(seatElement.Attribute(StringTable.GetString(32010)).Value)
						} into a
						let cardsText = string.Join(StringTable.GetString(34222), from x in a.seatElement.Descendants(StringTable.GetString(34228))
						select x.Value)
						orderby a.seat
						select new Cards
						{
							Player = this.playersBySeat[a.seat].Name,
							Seat = a.seat,
							Type = CardsType.Pocket,
							Value = this.textTransformer.Transform(cardsText).Replace(StringTable.GetString(34584), StringTable.GetString(34592))
						}).ToList();
						round = new Round
						{
							No = roundNumber++,
							Cards = cards,
							Actions = new List<Action>()
						};
						rounds.Add(round);
					}
				}
				else if (eventElement.Name.LocalName.Equals(StringTable.GetString(33334)))
				{
					// A flop after a flop or later street is a second board. The fixed numbers 2,
					// 3 and 4 match flop, turn and river only when a pocket event came first and
					// each street opened once, in order.
					if (street >= Street.Flop)
					{
						if (this.hasMultipleBoards)
						{
							Round existingRound = rounds.FirstOrDefault(r => r.No == 2);
							if (existingRound != null)
							{
								existingRound.Cards.Add(this.CreateBoardCards(eventElement, CardsType.Flop));
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33360), street));
						}
					}
					else
					{
						// A turn or river event with no earlier flop still opens a round, numbered
						// by arrival order.
						street = Street.Flop;
						round = new Round
						{
							No = roundNumber++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(eventElement, CardsType.Flop)
							},
							Actions = new List<Action>()
						};
						rounds.Add(round);
					}
				}
				else if (eventElement.Name.LocalName.Equals(StringTable.GetString(33456)))
				{
					if (street >= Street.Turn)
					{
						if (this.hasMultipleBoards)
						{
							Round existingRound = rounds.FirstOrDefault(r => r.No == 3);
							if (existingRound != null)
							{
								existingRound.Cards.Add(this.CreateBoardCards(eventElement, CardsType.Turn));
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33482), street));
						}
					}
					else
					{
						street = Street.Turn;
						round = new Round
						{
							No = roundNumber++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(eventElement, CardsType.Turn)
							},
							Actions = new List<Action>()
						};
						rounds.Add(round);
					}
				}
				else if (eventElement.Name.LocalName.Equals(StringTable.GetString(33578)))
				{
					if (street >= Street.River)
					{
						if (this.hasMultipleBoards)
						{
							Round existingRound = rounds.FirstOrDefault(r => r.No == 4);
							if (existingRound != null)
							{
								existingRound.Cards.Add(this.CreateBoardCards(eventElement, CardsType.River));
							}
						}
						else
						{
							Log2.Warn(LogSource.GetCurrentMethod(), this, string.Format(StringTable.GetString(33606), street));
						}
					}
					else
					{
						street = Street.River;
						round = new Round
						{
							No = roundNumber++,
							Cards = new List<Cards>
							{
								this.CreateBoardCards(eventElement, CardsType.River)
							},
							Actions = new List<Action>()
						};
						rounds.Add(round);
					}
				}
				else
				{
					// Returns null for events that are not actions, unknown action names and empty
					// big blinds. Those events are dropped, though ParseAction may already have
					// recorded shown cards or uncalled amounts.
					Action action = this.ParseAction(eventElement);
					if (action != null)
					{
						// A straddle with dead money is split in two. A BB entry for the dead part
						// keeps the straddle's original number, and the straddle takes the next
						// one. Example: straddle No 5 with dead 1 becomes BB No 5 Sum 1, and the
						// straddle is renumbered.
						if (action.Type == ActionType.Straddle && action.Dead > 0m)
						{
							round.Actions.Add(new Action
							{
								No = action.No,
								Type = ActionType.BB,
								SeatNumber = action.SeatNumber,
								Player = this.playersBySeat[action.SeatNumber].Name,
								Sum = action.Dead
							});
							action.No = this.actionNumber++;
						}
						round.Actions.Add(action);
					}
				}
			}
			return rounds;
		}

		/// <summary>
		/// Reads the table size, dealer seat and optional hero seat from the seats element. The
		/// hero seat is -1 when absent, so no player is marked hero.
		/// </summary>
		private List<Player> CreatePlayers()
		{
			XElement seatsElement = XmlHelpers.GetDescendant(this.handElement, StringTable.GetString(33704));
			this.maxSeats = int.Parse(seatsElement.Attribute(StringTable.GetString(33718)).Value);
			int dealerSeat = int.Parse(seatsElement.Attribute(StringTable.GetString(33734)).Value);
			int heroSeat = (seatsElement.Attribute(StringTable.GetString(33750)) != null) ? int.Parse(seatsElement.Attribute(StringTable.GetString(33750)).Value) : -1;
			// Only seat nodes with child elements become players. A seat without a name attribute
			// gets text from the identity service, keyed by the table attribute and seat + 1.
			List<Player> players = (from seatNode in seatsElement.Descendants(StringTable.GetString(33322))
			join activeSeat in XmlHelpers.GetDescendant(this.eventsElement, StringTable.GetString(33758)).Descendants(StringTable.GetString(33322)) on seatNode.Attribute(StringTable.GetString(32010)).Value equals activeSeat.Attribute(StringTable.GetString(32010)).Value into gj
			let seat = int.Parse(seatNode.Attribute(StringTable.GetString(32010)).Value)
			where seatNode.HasElements
			select new Player
			{
				Seat = seat,
				Name = (XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55408)).Attribute(StringTable.GetString(55432)) == null) ? this.handIdentityService.GetText(this.tableElement.Attribute(StringTable.GetString(32010)).Value, seat + 1) : HandHistoryConverter.CleanName(XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55408)).Attribute(StringTable.GetString(55432)).Value),
				Chips = decimal.Parse(XmlHelpers.GetDescendant(seatNode, StringTable.GetString(55452)).Attribute(StringTable.GetString(55466)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture),
				Dealer = (seat == dealerSeat),
				IsHero = (heroSeat == seat)
			}).ToList();
			// Keys are the XML seat values, and duplicate seats make ToDictionary throw. Later
			// rotation changes Player.Seat on the same objects but not these keys.
			this.playersBySeat = players.ToDictionary(x => x.Seat);
			return players;
		}

		private string GetTableTitle()
		{
			return this.tableElement.Attribute(StringTable.GetString(30104)).Value;
		}

		private string GetTournamentName()
		{
			if (!this.isTournament)
			{
				return null;
			}
			return this.gameInfoElement.Attribute(StringTable.GetString(30116)).Value;
		}

		/// <summary>
		/// Sets limitType as a side effect. AddHeroFold passes it to HandWriter.Write later in the
		/// same build.
		/// </summary>
		private string GetGameType()
		{
			this.limitType = HandHistoryConverter.ParseLimit(this.gameInfoElement.Attribute(StringTable.GetString(33784)).Value);
			string game = HandHistoryConverter.ParseGame(this.gameInfoElement.Attribute(StringTable.GetString(33796)).Value);
			return string.Format(StringTable.GetString(33810), this.limitType, game);
		}

		/// <summary>
		/// Two source values map to one result and three to another. An unknown value is logged and
		/// gets the same result as the first pair.
		/// </summary>
		private static string ParseLimit(string limit)
		{
			if (limit == StringTable.GetString(33828) || limit == StringTable.GetString(33854))
			{
				return StringTable.GetString(11598);
			}
			if (limit == StringTable.GetString(33882) || limit == StringTable.GetString(33906) || limit == StringTable.GetString(33930))
			{
				return StringTable.GetString(11558);
			}
			if (limit == StringTable.GetString(33944))
			{
				return StringTable.GetString(11572);
			}
			Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(33976) + limit);
			return StringTable.GetString(11598);
		}

		/// <summary>
		/// Unknown game values are logged and mapped to a separate fallback string.
		/// </summary>
		private static string ParseGame(string game)
		{
			if (game == StringTable.GetString(34036))
			{
				return StringTable.GetString(34078);
			}
			if (game == StringTable.GetString(34056))
			{
				return StringTable.GetString(34086);
			}
			Log2.Warn(LogSource.GetCurrentMethod(), StringTable.GetString(34094) + game);
			return StringTable.GetString(34156);
		}

		private DateTime GetStartDate()
		{
			return this.ApplyTimeZone(UnixTimeConverter.ToDateTime(long.Parse(this.handElement.Attribute(StringTable.GetString(33102)).Value)));
		}

		/// <summary>
		/// Adds the configured offset. When no offset is configured the date is returned unchanged.
		/// </summary>
		private DateTime ApplyTimeZone(DateTime date)
		{
			ComboBoxItemTimeZone timeZoneOffset = AppSettings.GetTimeZoneOffset();
			if (timeZoneOffset != null)
			{
				date = date.Add(timeZoneOffset.Value);
			}
			return date;
		}

		/// <summary>
		/// Only elements with the action name are considered, and their first child node must be an
		/// element. Shown cards and uncalled amounts are recorded before the action type is
		/// checked, so they persist even when null is returned.
		/// </summary>
		private Action ParseAction(XElement actionElement)
		{
			if (!actionElement.Name.LocalName.Equals(StringTable.GetString(34170)))
			{
				return null;
			}
			XElement actionChild = actionElement.FirstNode as XElement;
			if (actionChild == null)
			{
				return null;
			}
			int seat = int.Parse(actionElement.Attribute(StringTable.GetString(32104)).Value);
			string name = actionChild.Name.LocalName;
			if (name.Equals(StringTable.GetString(34198)) || (name.Equals(StringTable.GetString(34210)) && actionChild.HasElements))
			{
				string cardsText = string.Join(StringTable.GetString(34222), actionElement.Descendants(StringTable.GetString(34228)).Select(x => x.Value).ToArray());
				if (!string.IsNullOrEmpty(cardsText))
				{
					string cards = this.textTransformer.Transform(cardsText);
					// Only the first reveal per seat is kept, and later reveals for that seat are
					// ignored.
					if (!this.shownCards.ContainsKey(seat))
					{
						this.shownCards.Add(seat, cards);
					}
				}
			}
			if (name.Equals(StringTable.GetString(34240)))
			{
				decimal valueToAdd = decimal.Parse(actionChild.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
				// Uncalled amounts add up per seat. AddHeroFold reads hero's total.
				if (!this.uncalledBets.ContainsKey(seat))
				{
					this.uncalledBets.Add(seat, valueToAdd);
				}
				else
				{
					this.uncalledBets[seat] += valueToAdd;
				}
			}
			ActionType actionType = this.GetActionType(name);
			if (actionType == ActionType.Undefined)
			{
				return null;
			}
			if (!this.playersBySeat.ContainsKey(seat))
			{
				Log2.Error(LogSource.GetCurrentMethod(), string.Format(StringTable.GetString(34266), seat));
			}
			decimal amount = 0m;
			if (actionChild.Attribute(StringTable.GetString(32116)) != null)
			{
				amount = decimal.Parse(actionChild.Attribute(StringTable.GetString(32116)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
			}
			decimal dead = 0m;
			if (actionChild.Attribute(StringTable.GetString(34334)) != null)
			{
				dead = decimal.Parse(actionChild.Attribute(StringTable.GetString(34334)).Value, NumberStyles.Currency, CultureInfo.InvariantCulture);
			}
			// A big blind with no amount and no dead part is treated as no action.
			if (actionType == ActionType.BB && amount == 0m && dead == 0m)
			{
				return null;
			}
			// Dead money is folded into Sum except for straddles, which keep it only in Dead.
			// Example: BB amount 2 with dead 1 gives Sum 3.
			if (actionType != ActionType.Straddle && dead > 0m)
			{
				amount += dead;
			}
			return new Action
			{
				No = this.actionNumber++,
				Type = actionType,
				SeatNumber = seat,
				Player = this.playersBySeat[seat].Name,
				Dead = dead,
				Sum = amount
			};
		}

		/// <summary>
		/// Two source names both map to BB. The straddle name maps to BB for BodogPoker output, so
		/// the straddle split in CreateRounds never happens in that format.
		/// </summary>
		private ActionType GetActionType(string name)
		{
			if (name == StringTable.GetString(34346))
			{
				return ActionType.Call;
			}
			if (name == StringTable.GetString(34358))
			{
				return ActionType.Check;
			}
			if (name == StringTable.GetString(34372))
			{
				return ActionType.Fold;
			}
			if (name == StringTable.GetString(34384))
			{
				return ActionType.Ante;
			}
			if (name == StringTable.GetString(34404))
			{
				return ActionType.SB;
			}
			if (name == StringTable.GetString(34436))
			{
				return ActionType.BB;
			}
			if (name == StringTable.GetString(34464))
			{
				return ActionType.BB;
			}
			if (name == StringTable.GetString(34492))
			{
				return ActionType.RaiseTo;
			}
			if (name == StringTable.GetString(34506))
			{
				return ActionType.Bet;
			}
			if (name == StringTable.GetString(34516))
			{
				if (this.outputFormat == OutputFormat.BodogPoker)
				{
					return ActionType.BB;
				}
				return ActionType.Straddle;
			}
			return ActionType.Undefined;
		}

		/// <summary>
		/// Board cards carry no player or seat. The card texts are joined with the same separator
		/// used for pocket cards before the transform.
		/// </summary>
		private Cards CreateBoardCards(XElement boardElement, CardsType cardsType)
		{
			string cardsText = string.Join(StringTable.GetString(34222), from x in boardElement.Descendants(StringTable.GetString(34228))
			select x.Value);
			return new Cards
			{
				Type = cardsType,
				Player = string.Empty,
				Value = this.textTransformer.Transform(cardsText)
			};
		}

		/// <summary>
		/// Turns each RaiseTo amount from the increment the source records into the seat's running
		/// total for the street. Round 0 holds the forced bets posted before pocket cards, and only
		/// round 1 (the first betting round) starts each seat from that seat's last non-ante post,
		/// less any dead part (a straddle's Sum holds none). Example: BB posts 2 in round 0 and
		/// then raises with Sum 4 in round 1, which becomes RaiseTo 6.
		/// </summary>
		private void AdjustRaiseAmounts(IEnumerable<Round> rounds)
		{
			Round preBetRound = rounds.FirstOrDefault(r => r.No == 0);
			if (preBetRound == null)
			{
				return;
			}
			// Antes are excluded, so a seat's starting total comes from its last blind or straddle
			// in round 0.
			Dictionary<int, Action[]> preBetActions = (from a in preBetRound.Actions
			where a.Type != ActionType.Ante
			group a by a.SeatNumber).ToDictionary(a => a.Key, a => a.ToArray());
			foreach (Round round in rounds)
			{
				if (round.No != 0)
				{
					var actionsBySeat = from a in round.Actions
					group a by a.SeatNumber into g
					select new
					{
						Seat = g.Key,
						Actions = g.ToArray()
					};
					// Totals are rebuilt for each round, so every street after round 1 starts each
					// seat at zero.
					Dictionary<int, decimal> totals = new Dictionary<int, decimal>();
					foreach (var seatGroup in actionsBySeat)
					{
						if (!totals.ContainsKey(seatGroup.Seat))
						{
							decimal startTotal = (round.No == 1 && preBetActions.ContainsKey(seatGroup.Seat) && preBetActions[seatGroup.Seat].Any()) ? (preBetActions[seatGroup.Seat].Last().Sum - (preBetActions[seatGroup.Seat].Last().Type == ActionType.Straddle ? 0m : preBetActions[seatGroup.Seat].Last().Dead)) : 0m;
							totals.Add(seatGroup.Seat, startTotal);
						}
						foreach (Action action in seatGroup.Actions)
						{
							decimal totalBefore = totals[seatGroup.Seat];
							// Every action type adds its Sum to the running total, not just
							// raises. Example: a seat bets 4 and later raises with Sum 10, which
							// becomes RaiseTo 14.
							totals[seatGroup.Seat] += action.Sum;
							if (action.Type == ActionType.RaiseTo)
							{
								action.Sum += totalBefore;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fast-fold hands can end with no closing record for hero. A fold is appended to the last
		/// round only when hero is seated, no event of that name exists, hero is not all in, hero
		/// has no uncalled amount, and another seat's bet is at least hero's. HandWriter.Write runs on
		/// both the early-return and the append paths.
		/// </summary>
		private void AddHeroFold(Game game)
		{
			Player hero = game.General.Players.FirstOrDefault(x => x.IsHero);
			// Exits when no hero is seated, when any result element exists, or when hero's whole
			// stack was committed.
			if (hero == null || XmlHelpers.HasDescendant(this.eventsElement, StringTable.GetString(32070)) || hero.Bet == hero.Chips)
			{
				return;
			}
			decimal uncalled;
			this.uncalledBets.TryGetValue(hero.Seat, out uncalled);
			if (uncalled != 0m)
			{
				return;
			}
			HandWriter handWriter = new HandWriter();
			if (!game.General.Players.Any(x => x != hero && hero.Bet <= x.Bet) || game.Rounds.SelectMany(r => r.Actions).Any(a => a.Player == hero.Name && a.Type == ActionType.Fold))
			{
				handWriter.Write(game, this.limitType);
				return;
			}
			// Goes into the last round in the list, which is the newest street created, and takes
			// the next action number.
			game.Rounds.Last().Actions.Add(new Action
			{
				Player = hero.Name,
				Type = ActionType.Fold,
				No = this.actionNumber++
			});
			handWriter.Write(game, this.limitType);
		}

		private void RotateSeats(List<Player> players)
		{
			// Without a button element every seat keeps the value read from the XML.
			if (this.buttonElement == null)
			{
				return;
			}
			int heroSeat = int.Parse(XmlHelpers.GetDescendant(this.handElement, StringTable.GetString(33704)).Attribute(StringTable.GetString(33750)).Value);
			// Offset that moves hero's seat to the seat given by the button element. C# % can be
			// negative, so the per-player line adds maxSeats before taking the modulo. Example:
			// maxSeats 6, hero 4, target 1 gives offset -3, so seat 4 becomes 1 and seat 1 becomes 4.
			// This reads hero's seat attribute unconditionally, so it must be present whenever a
			// button element is set.
			int offset = (int.Parse(this.buttonElement.Attribute(StringTable.GetString(34544)).Value) - heroSeat) % this.maxSeats;
			foreach (Player player in players)
			{
				// Results fall in 0 to maxSeats - 1, before CompleteHandHistory adds one.
				player.Seat = (player.Seat + offset + this.maxSeats) % this.maxSeats;
			}
		}

		/// <summary>
		/// Cash games use the table title and tournaments use the tournament name, combined with
		/// the entry key. Slashes become hyphens, and the string that CleanName replaces in player
		/// names is removed here.
		/// </summary>
		private string GetFileTitle(HandHistory handHistory)
		{
			string tournamentName;
			if (!this.isTournament)
			{
				tournamentName = this.GetTableTitle();
			}
			else
			{
				tournamentName = this.GetTournamentName();
			}
			string path = string.Format(StringTable.GetString(34558), tournamentName, this.reportEntry.GetEntryKey());
			return path.Replace('/', '-').Replace(StringTable.GetString(34578), string.Empty);
		}

		/// <summary>
		/// Null stays null. Otherwise one fixed substring is replaced.
		/// </summary>
		private static string CleanName(string name)
		{
			if (name == null)
			{
				return null;
			}
			return name.Replace(StringTable.GetString(34578), StringTable.GetString(2790));
		}

		private XElement tableElement;
		private XElement gameInfoElement;
		private XElement handElement;
		private XElement eventsElement;
		private XElement buttonElement;
		private int actionNumber;
		/// <summary>
		/// Filled by CreatePlayers and read by CreateRounds, ParseAction and CompleteHandHistory.
		/// Its values are the same Player objects as the game's player list.
		/// </summary>
		private Dictionary<int, Player> playersBySeat;
		/// <summary>
		/// Seat to transformed card text, from the first reveal per seat. It replaces pocket values
		/// in CompleteHandHistory.
		/// </summary>
		private Dictionary<int, string> shownCards;
		/// <summary>
		/// Seat to summed uncalled amount. Only AddHeroFold reads it, for hero's seat.
		/// </summary>
		private Dictionary<int, decimal> uncalledBets;
		private bool isTournament;
		private bool isFastFold;
		private bool hasMultipleBoards;
		private string limitType;
		private readonly ITextTransformer textTransformer;
		private readonly IHandIdentityService handIdentityService;
		private readonly ITableNameResolver tableNameResolver;
		/// <summary>
		/// Set from the seats element in CreatePlayers. It drives rotation, the BodogPoker seat map
		/// and the document revision.
		/// </summary>
		private int maxSeats;
		private ReportEntry reportEntry;
		private OutputFormat outputFormat;
		/// <summary>
		/// Set in CompleteHandHistory for tournaments and passed on as the document's transform
		/// flag.
		/// </summary>
		private bool heroEliminated;
		private string handId;
		private bool isInitialized;
		/// <summary>
		/// Built once in the constructor and never changed, and read only for BodogPoker output.
		/// </summary>
		private readonly Dictionary<int, Dictionary<int, int>> seatMaps;
	}
}
