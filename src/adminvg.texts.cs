/*
 * The UI text tables of the admin page. get_tekst (adminvg.queuesave.cs) and get_tekst_static
 * (adminvg.webmethods.cs) index english or deutsch by text number, and only numbers up to MAX_TEXT
 * are looked up; anything higher gets a short "No text" placeholder. Each array has
 * MAX_TEXT + 1 entries with one text per line, and the trailing comment is its index. Numbers
 * that no code reads are left as empty strings. Some texts carry rules set by their callers:
 * 14 loses its first three characters on the last wizard Next button, so it starts with "7. ";
 * [Name], [queuename] and {0} are replaced by the caller; 287, 288 and 325 are menu section
 * headers whose expanded state is read from a trailing space, so they stay single words;
 * 405 and 406 are written unescaped into JSON, so they hold no quote or backslash. Label texts
 * are inserted as raw HTML. The language codes 0 to 4 (49-53, 116-120, 174-178) are English,
 * German, Danish, Norwegian and Italian in all three places.
 */
public partial class adminvg : System.Web.UI.Page
{
    // Highest text number that get_tekst and get_tekst_static read from the tables.
    public const int MAX_TEXT = 503;

    // English texts, used when the admin language is 1.
    public static string[] english = new string[MAX_TEXT + 1]
    {
        "Search", // 0
        "Administration", // 1
        "No queues have been set up yet. Log on with a PBX administrator account to start the setup wizard.", // 2
        "Log on with your PBX account.", // 3
        "", // 4
        "User name", // 5
        "Password", // 6
        "Setup wizard", // 7
        "1. Welcome", // 8
        "2. License", // 9
        "3. Queues", // 10
        "4. Agents", // 11
        "5. Reports", // 12
        "6. E-mail", // 13
        "7. Finish", // 14
        "Next", // 15
        "Back", // 16
        "Skip wizard", // 17
        "This wizard helps you set up queues, agents, reports and e-mail.", // 18
        "Click Next to start, or Skip wizard to go straight to the administration.", // 19
        "Current license", // 20
        "Edition:", // 21
        "Licensed queues:", // 22
        "", // 23
        "Use the menu on the left to manage users, queues, reports and settings.", // 24
        "Enter the names of the queues to create. Existing queues are shown greyed out.", // 25
        "", // 26
        "Queue name", // 27
        "", // 28
        "Queue:", // 29
        "Skin:", // 30
        "(no change)", // 31
        "Available users", // 32
        "Selected users", // 33
        "All groups", // 34
        "Name", // 35
        "Which statistics reports should be sent by e-mail?", // 36
        "Daily", // 37
        "Weekly", // 38
        "Monthly", // 39
        "Send the daily report on:", // 40
        "Monday", // 41
        "Tuesday", // 42
        "Wednesday", // 43
        "Thursday", // 44
        "Friday", // 45
        "Saturday", // 46
        "Sunday", // 47
        "Report language:", // 48
        "English", // 49
        "German", // 50
        "Danish", // 51
        "Norwegian", // 52
        "Italian", // 53
        "Office hours covered by the reports:", // 54
        "Start time:", // 55
        "End time:", // 56
        "Recipients (separate addresses with ;):", // 57
        "Mail server (SMTP)", // 58
        "Reports are sent through this mail server.", // 59
        "Server address", // 60
        "Port", // 61
        "Sender address of your organisation:", // 62
        "Use SSL/TLS", // 63
        "Server requires authentication", // 64
        "User name:", // 65
        "Password:", // 66
        "The setup is complete.", // 67
        "Click Finish to open the administration.", // 68
        "Home", // 69
        "Welcome to the call queue administration.", // 70
        "Users", // 71
        "These users (agents) can be assigned to queues.", // 72
        "", // 73
        "", // 74
        "", // 75
        "Search users", // 76
        "Name", // 77
        "Status", // 78
        "Since", // 79
        "Queues", // 80
        "Do you really want to delete the selected user?", // 81
        "Add users", // 82
        "Move the PBX users who should become agents to the right-hand list and click Save.", // 83
        "", // 84
        "", // 85
        "", // 86
        "", // 87
        "", // 88
        "", // 89
        "Cancel", // 90
        "Save", // 91
        "Edit user [Name]", // 92
        "Choose the skin, the after-call mode and the queues of this user.", // 93
        "", // 94
        "Available queues", // 95
        "Selected queues", // 96
        "Queue", // 97
        "", // 98
        "", // 99
        "Queues", // 100
        "Each queue is set up as a user on the PBX.", // 101
        "", // 102
        "", // 103
        "", // 104
        "Search queues", // 105
        "Name", // 106
        "Wrap-up time", // 107
        "Max. waiting time", // 108
        "Members", // 109
        "Do you really want to delete the selected queue?", // 110
        "New queue", // 111
        "Enter the settings of the new queue.", // 112
        "Name:", // 113
        "", // 114
        "Language:", // 115
        "English", // 116
        "German", // 117
        "Danish", // 118
        "Norwegian", // 119
        "Italian", // 120
        "Maximum waiting time:", // 121
        "", // 122
        "seconds, then forward to:", // 123
        "", // 124
        "If no agent is logged on, forward to:", // 125
        "", // 126
        "Wrap-up:", // 127
        "", // 128
        "seconds", // 129
        "", // 130
        "", // 131
        "", // 132
        "", // 133
        "", // 134
        "Edit queue [Name]", // 135
        "Change the settings of this queue.", // 136
        "", // 137
        "", // 138
        "", // 139
        "", // 140
        "", // 141
        "", // 142
        "", // 143
        "", // 144
        "", // 145
        "", // 146
        "", // 147
        "", // 148
        "", // 149
        "", // 150
        "", // 151
        "", // 152
        "", // 153
        "", // 154
        "", // 155
        "", // 156
        "", // 157
        "", // 158
        "Reports", // 159
        "Statistics reports that are sent automatically by e-mail.", // 160
        "Add", // 161
        "Edit", // 162
        "Delete", // 163
        "Search reports", // 164
        "Name", // 165
        "Frequency", // 166
        "Last sent", // 167
        "Do you really want to delete the selected report?", // 168
        "New report", // 169
        "Define a new statistics report.", // 170
        "Name:", // 171
        "", // 172
        "Language:", // 173
        "English", // 174
        "German", // 175
        "Danish", // 176
        "Norwegian", // 177
        "Italian", // 178
        "Frequency:", // 179
        "Daily", // 180
        "Weekly", // 181
        "Monthly", // 182
        "Send on:", // 183
        "Monday", // 184
        "Tuesday", // 185
        "Wednesday", // 186
        "Thursday", // 187
        "Friday", // 188
        "Saturday", // 189
        "Sunday", // 190
        "Interval:", // 191
        "5 minutes", // 192
        "10 minutes", // 193
        "15 minutes", // 194
        "30 minutes", // 195
        "60 minutes", // 196
        "Office hours:", // 197
        "", // 198
        "to", // 199
        "", // 200
        "Send at:", // 201
        "", // 202
        "To:", // 203
        "Cc:", // 204
        "Bcc:", // 205
        "", // 206
        "", // 207
        "Edit report [Name]", // 208
        "Change the settings of this report.", // 209
        "", // 210
        "", // 211
        "", // 212
        "", // 213
        "", // 214
        "", // 215
        "", // 216
        "", // 217
        "", // 218
        "", // 219
        "", // 220
        "", // 221
        "", // 222
        "", // 223
        "", // 224
        "", // 225
        "", // 226
        "", // 227
        "", // 228
        "", // 229
        "", // 230
        "", // 231
        "", // 232
        "", // 233
        "", // 234
        "", // 235
        "", // 236
        "", // 237
        "", // 238
        "", // 239
        "", // 240
        "", // 241
        "", // 242
        "", // 243
        "", // 244
        "", // 245
        "", // 246
        "E-mail server", // 247
        "Mail server used to send the reports.", // 248
        "Server:", // 249
        "Port:", // 250
        "Sender address:", // 251
        "Use SSL/TLS", // 252
        "Authentication required", // 253
        "User name:", // 254
        "Password:", // 255
        "Save", // 256
        "A queue named '{0}' already exists.", // 257
        "The name '{0}' is already used by a PBX user or group.", // 258
        "The queue could not be created on the PBX. See the log file for details.", // 259
        "Please enter the mail server.", // 260
        "Please enter the port.", // 261
        "Please enter the sender address.", // 262
        "Please enter the user name.", // 263
        "Please enter the password.", // 264
        "An internal error occurred while saving. See the log file for details.", // 265
        "Please select at least one weekday.", // 266
        "Please enter the start time.", // 267
        "The start time is not valid (hh:mm).", // 268
        "Please enter the end time.", // 269
        "The end time is not valid (hh:mm).", // 270
        "Please enter at least one recipient.", // 271
        "The e-mail address '{0}' is not valid.", // 272
        "The start time must be before the end time.", // 273
        "Please enter a name.", // 274
        "", // 275
        "", // 276
        "Login failed. Check your user name and password and your PBX administration rights.", // 277
        "Please enter a queue name.", // 278
        "Please enter the maximum waiting time.", // 279
        "The maximum waiting time must be a number.", // 280
        "", // 281
        "The forwarding number after the maximum waiting time must be numeric.", // 282
        "", // 283
        "The forwarding number for when no agent is logged on must be numeric.", // 284
        "Please enter the wrap-up time.", // 285
        "The wrap-up time must be a number.", // 286
        "Administration", // 287
        "Reporting", // 288
        "Please enter the send time.", // 289
        "The send time is not valid (hh:mm).", // 290
        "Access denied", // 291
        "The call queue administration has not been set up yet. Log on with a PBX administrator who may create users and queues.", // 292
        "You are not allowed to create queues. This requires PBX user administration and server administration rights.", // 293
        "The e-mail settings have been saved.", // 294
        "A password is stored.", // 295
        "Available", // 296
        "Busy", // 297
        "Wrap-up", // 298
        "Not logged on", // 299
        "The weekly report covers the previous week and is sent once a week.", // 300
        "The monthly report covers the previous month and is sent once a month.", // 301
        "Ring time per agent:", // 302
        "Please enter the ring time.", // 303
        "The ring time must be a number.", // 304
        "Agents may change their settings:", // 305
        "PBX server", // 306
        "Queue length", // 307
        "Delay", // 308
        "Priority", // 309
        "Normal", // 310
        "High", // 311
        "Below normal", // 312
        "Low", // 313
        "none", // 314
        "from", // 315
        "waiting calls", // 316
        "", // 317
        "immediately", // 318
        "after", // 319
        "", // 320
        "seconds", // 321
        "Version:", // 322
        "No valid license, or more active queues than licensed.", // 323
        "The ring time must be between 5 and 180 seconds.", // 324
        "Settings", // 325
        "Data retention", // 326
        "Directory (LDAP)", // 327
        "Data older than the given number of days is deleted automatically.", // 328
        "Caller information:", // 329
        "E-mail information:", // 330
        "User information:", // 331
        "days", // 332
        "Please enter the number of days for caller information.", // 333
        "The number of days for caller information must be a number.", // 334
        "Please enter the number of days for e-mail information.", // 335
        "The number of days for e-mail information must be a number.", // 336
        "Please enter the number of days for user information.", // 337
        "The number of days for user information must be a number.", // 338
        "The retention settings have been saved.", // 339
        "Caller names can be looked up in a directory server (LDAP).", // 340
        "Server:", // 341
        "Port:", // 342
        "Use SSL", // 343
        "Authentication required", // 344
        "User name:", // 345
        "Password:", // 346
        "Please enter the LDAP server.", // 347
        "Please enter the LDAP port.", // 348
        "The LDAP port must be a number.", // 349
        "Please enter the LDAP user name.", // 350
        "Please enter the LDAP password.", // 351
        "The directory settings have been saved.", // 352
        "", // 353
        "", // 354
        "Wallboards", // 355
        "Music on hold:", // 356
        "(default)", // 357
        "Include statistics per user:", // 358
        "Wallboards show live queue figures. Open a wallboard with its link.", // 359
        "Search wallboards", // 360
        "Name", // 361
        "Language", // 362
        "Design", // 363
        "", // 364
        "Chart", // 365
        "Table", // 366
        "Edit wallboard [Name]", // 367
        "New wallboard", // 368
        "Define a new wallboard.", // 369
        "Change the settings of this wallboard.", // 370
        "Name:", // 371
        "Display name:", // 372
        "Design:", // 373
        "Chart", // 374
        "Table", // 375
        "Refresh (seconds):", // 376
        "Thresholds", // 377
        "Waiting calls:", // 378
        "Agents busy:", // 379
        "Agents available:", // 380
        "Average waiting time:", // 381
        "Service level:", // 382
        "Missed calls:", // 383
        "", // 384
        "", // 385
        "", // 386
        "", // 387
        "", // 388
        "", // 389
        "", // 390
        "", // 391
        "", // 392
        "", // 393
        "", // 394
        "", // 395
        "", // 396
        "", // 397
        "", // 398
        "", // 399
        "Request report", // 400
        "Send a report for a past period now.", // 401
        "Report:", // 402
        "Select a report", // 403
        "Period:", // 404
        "Select a period", // 405
        "No data available yet", // 406
        "Request", // 407
        "The report has been requested and will be sent by e-mail shortly.", // 408
        "The report could not be requested.", // 409
        "Link", // 410
        "", // 411
        "Do you really want to delete the selected wallboard?", // 412
        "Do you really want to delete the selected wallboards?", // 413
        "Do you really want to delete the selected users?", // 414
        "Do you really want to delete the selected queues?", // 415
        "Do you really want to delete the selected reports?", // 416
        "Enable directory lookup", // 417
        "", // 418
        "A script update is pending. Log on once with a PBX administrator account to complete it.", // 419
        "Call distribution:", // 420
        "Longest idle agent", // 421
        "Round robin", // 422
        "All agents at once", // 423
        "Use a custom search filter", // 424
        "", // 425
        "Please enter the search filter.", // 426
        "", // 427
        "", // 428
        "", // 429
        "Type:", // 430
        "Queues", // 431
        "Agents", // 432
        "Access:", // 433
        "Administrators only", // 434
        "Agents of the queues", // 435
        "Everyone", // 436
        "Use these thresholds for [queuename] on all wallboards", // 437
        "Standard licenses:", // 438
        "Enhanced licenses:", // 439
        "Licenses from two different sources were found. Please check your licensing.", // 440
        "Each call goes to the agent who has been free the longest.", // 441
        "Calls are offered to the agents in turn.", // 442
        "Each call rings on all free agents at once; the first to answer takes the call.", // 443
        "Returning callers:", // 444
        "No special handling", // 445
        "Route to the last agent as soon as that agent is free", // 446
        "Route to the next agent in the queue", // 447
        "If the caller called within the last", // 448
        "seconds,", // 449
        "wait up to", // 450
        "seconds for the last agent.", // 451
        "", // 452
        "", // 453
        "", // 454
        "", // 455
        "After-call mode:", // 456
        "Normal", // 457
        "Automatic wrap-up on", // 458
        "Automatic wrap-up off", // 459
        "By priority", // 460
        "Each call goes to the free agent with the highest priority in this queue.", // 461
        "Language", // 462
        "Call categories", // 463
        "Default language for new queues, reports and wallboards.", // 464
        "The language has been saved.", // 465
        "Categories that agents assign to calls.", // 466
        "Search call categories", // 467
        "Call category", // 468
        "ID", // 469
        "Edit call category [Name]", // 470
        "New call category", // 471
        "Change this call category.", // 472
        "Define a new call category.", // 473
        "Name:", // 474
        "", // 475
        "Announce queue position:", // 476
        "Offer callback:", // 477
        "No", // 478
        "Yes", // 479
        "", // 480
        "", // 481
        "Categorize calls:", // 482
        "", // 483
        "", // 484
        "", // 485
        "", // 486
        "Available call categories", // 487
        "Call categories of this queue", // 488
        "Login is not possible because of a system error. See the log file for details.", // 489
        "Count a call as valid after", // 490
        "seconds", // 491
        "", // 492
        "", // 493
        "Drop here", // 494
        "Queues and agents", // 495
        "", // 496
        "", // 497
        "Extended wrap-up", // 498
        "Do you really want to delete the selected call category?", // 499
        "Do you really want to delete the selected call categories?", // 500
        "", // 501
        "Fixed time", // 502
        "Manual", // 503
    };

    // German texts, used when the admin language is 0 or anything other than 1.
    public static string[] deutsch = new string[MAX_TEXT + 1]
    {
        "Suchen", // 0
        "Verwaltung", // 1
        "Es sind noch keine Warteschlangen eingerichtet. Melden Sie sich mit einem PBX-Administratorkonto an, um den Einrichtungsassistenten zu starten.", // 2
        "Melden Sie sich mit Ihrem PBX-Konto an.", // 3
        "", // 4
        "Benutzername", // 5
        "Passwort", // 6
        "Einrichtungsassistent", // 7
        "1. Willkommen", // 8
        "2. Lizenz", // 9
        "3. Warteschlangen", // 10
        "4. Agenten", // 11
        "5. Berichte", // 12
        "6. E-Mail", // 13
        "7. Fertigstellen", // 14
        "Weiter", // 15
        "Zurück", // 16
        "Assistent überspringen", // 17
        "Dieser Assistent hilft Ihnen beim Einrichten von Warteschlangen, Agenten, Berichten und E-Mail.", // 18
        "Klicken Sie auf Weiter, um zu beginnen, oder auf Assistent überspringen, um direkt zur Verwaltung zu gelangen.", // 19
        "Aktuelle Lizenz", // 20
        "Edition:", // 21
        "Lizenzierte Warteschlangen:", // 22
        "", // 23
        "Über das Menü links verwalten Sie Benutzer, Warteschlangen, Berichte und Einstellungen.", // 24
        "Geben Sie die Namen der anzulegenden Warteschlangen ein. Vorhandene Warteschlangen werden ausgegraut angezeigt.", // 25
        "", // 26
        "Name der Warteschlange", // 27
        "", // 28
        "Warteschlange:", // 29
        "Skin:", // 30
        "(keine Änderung)", // 31
        "Verfügbare Benutzer", // 32
        "Ausgewählte Benutzer", // 33
        "Alle Gruppen", // 34
        "Name", // 35
        "Welche Statistikberichte sollen per E-Mail versendet werden?", // 36
        "Täglich", // 37
        "Wöchentlich", // 38
        "Monatlich", // 39
        "Tagesbericht senden am:", // 40
        "Montag", // 41
        "Dienstag", // 42
        "Mittwoch", // 43
        "Donnerstag", // 44
        "Freitag", // 45
        "Samstag", // 46
        "Sonntag", // 47
        "Berichtssprache:", // 48
        "Englisch", // 49
        "Deutsch", // 50
        "Dänisch", // 51
        "Norwegisch", // 52
        "Italienisch", // 53
        "Geschäftszeiten für die Berichte:", // 54
        "Startzeit:", // 55
        "Endzeit:", // 56
        "Empfänger (Adressen mit ; trennen):", // 57
        "Mailserver (SMTP)", // 58
        "Die Berichte werden über diesen Mailserver versendet.", // 59
        "Serveradresse", // 60
        "Port", // 61
        "Absenderadresse Ihrer Organisation:", // 62
        "SSL/TLS verwenden", // 63
        "Server erfordert Authentifizierung", // 64
        "Benutzername:", // 65
        "Passwort:", // 66
        "Die Einrichtung ist abgeschlossen.", // 67
        "Klicken Sie auf Fertigstellen, um die Verwaltung zu öffnen.", // 68
        "Startseite", // 69
        "Willkommen in der Verwaltung der Warteschlangen.", // 70
        "Benutzer", // 71
        "Diese Benutzer (Agenten) können Warteschlangen zugeordnet werden.", // 72
        "", // 73
        "", // 74
        "", // 75
        "Benutzer suchen", // 76
        "Name", // 77
        "Status", // 78
        "Seit", // 79
        "Warteschlangen", // 80
        "Möchten Sie den ausgewählten Benutzer wirklich löschen?", // 81
        "Benutzer hinzufügen", // 82
        "Verschieben Sie die PBX-Benutzer, die Agenten werden sollen, in die rechte Liste und klicken Sie auf Speichern.", // 83
        "", // 84
        "", // 85
        "", // 86
        "", // 87
        "", // 88
        "", // 89
        "Abbrechen", // 90
        "Speichern", // 91
        "Benutzer [Name] bearbeiten", // 92
        "Legen Sie Skin, Nachbearbeitungsmodus und Warteschlangen dieses Benutzers fest.", // 93
        "", // 94
        "Verfügbare Warteschlangen", // 95
        "Ausgewählte Warteschlangen", // 96
        "Warteschlange", // 97
        "", // 98
        "", // 99
        "Warteschlangen", // 100
        "Jede Warteschlange wird als Benutzer auf der PBX angelegt.", // 101
        "", // 102
        "", // 103
        "", // 104
        "Warteschlangen suchen", // 105
        "Name", // 106
        "Nachbearbeitungszeit", // 107
        "Max. Wartezeit", // 108
        "Mitglieder", // 109
        "Möchten Sie die ausgewählte Warteschlange wirklich löschen?", // 110
        "Neue Warteschlange", // 111
        "Geben Sie die Einstellungen der neuen Warteschlange ein.", // 112
        "Name:", // 113
        "", // 114
        "Sprache:", // 115
        "Englisch", // 116
        "Deutsch", // 117
        "Dänisch", // 118
        "Norwegisch", // 119
        "Italienisch", // 120
        "Maximale Wartezeit:", // 121
        "", // 122
        "Sekunden, danach weiterleiten an:", // 123
        "", // 124
        "Wenn kein Agent angemeldet ist, weiterleiten an:", // 125
        "", // 126
        "Nachbearbeitung:", // 127
        "", // 128
        "Sekunden", // 129
        "", // 130
        "", // 131
        "", // 132
        "", // 133
        "", // 134
        "Warteschlange [Name] bearbeiten", // 135
        "Ändern Sie die Einstellungen dieser Warteschlange.", // 136
        "", // 137
        "", // 138
        "", // 139
        "", // 140
        "", // 141
        "", // 142
        "", // 143
        "", // 144
        "", // 145
        "", // 146
        "", // 147
        "", // 148
        "", // 149
        "", // 150
        "", // 151
        "", // 152
        "", // 153
        "", // 154
        "", // 155
        "", // 156
        "", // 157
        "", // 158
        "Berichte", // 159
        "Statistikberichte, die automatisch per E-Mail versendet werden.", // 160
        "Hinzufügen", // 161
        "Bearbeiten", // 162
        "Löschen", // 163
        "Berichte suchen", // 164
        "Name", // 165
        "Häufigkeit", // 166
        "Zuletzt gesendet", // 167
        "Möchten Sie den ausgewählten Bericht wirklich löschen?", // 168
        "Neuer Bericht", // 169
        "Legen Sie einen neuen Statistikbericht an.", // 170
        "Name:", // 171
        "", // 172
        "Sprache:", // 173
        "Englisch", // 174
        "Deutsch", // 175
        "Dänisch", // 176
        "Norwegisch", // 177
        "Italienisch", // 178
        "Häufigkeit:", // 179
        "Täglich", // 180
        "Wöchentlich", // 181
        "Monatlich", // 182
        "Senden am:", // 183
        "Montag", // 184
        "Dienstag", // 185
        "Mittwoch", // 186
        "Donnerstag", // 187
        "Freitag", // 188
        "Samstag", // 189
        "Sonntag", // 190
        "Intervall:", // 191
        "5 Minuten", // 192
        "10 Minuten", // 193
        "15 Minuten", // 194
        "30 Minuten", // 195
        "60 Minuten", // 196
        "Geschäftszeiten:", // 197
        "", // 198
        "bis", // 199
        "", // 200
        "Senden um:", // 201
        "", // 202
        "An:", // 203
        "Cc:", // 204
        "Bcc:", // 205
        "", // 206
        "", // 207
        "Bericht [Name] bearbeiten", // 208
        "Ändern Sie die Einstellungen dieses Berichts.", // 209
        "", // 210
        "", // 211
        "", // 212
        "", // 213
        "", // 214
        "", // 215
        "", // 216
        "", // 217
        "", // 218
        "", // 219
        "", // 220
        "", // 221
        "", // 222
        "", // 223
        "", // 224
        "", // 225
        "", // 226
        "", // 227
        "", // 228
        "", // 229
        "", // 230
        "", // 231
        "", // 232
        "", // 233
        "", // 234
        "", // 235
        "", // 236
        "", // 237
        "", // 238
        "", // 239
        "", // 240
        "", // 241
        "", // 242
        "", // 243
        "", // 244
        "", // 245
        "", // 246
        "E-Mail-Server", // 247
        "Mailserver für den Versand der Berichte.", // 248
        "Server:", // 249
        "Port:", // 250
        "Absenderadresse:", // 251
        "SSL/TLS verwenden", // 252
        "Authentifizierung erforderlich", // 253
        "Benutzername:", // 254
        "Passwort:", // 255
        "Speichern", // 256
        "Eine Warteschlange mit dem Namen '{0}' ist bereits vorhanden.", // 257
        "Der Name '{0}' wird bereits von einem PBX-Benutzer oder einer PBX-Gruppe verwendet.", // 258
        "Die Warteschlange konnte auf der PBX nicht angelegt werden. Details stehen in der Protokolldatei.", // 259
        "Bitte geben Sie den Mailserver ein.", // 260
        "Bitte geben Sie den Port ein.", // 261
        "Bitte geben Sie die Absenderadresse ein.", // 262
        "Bitte geben Sie den Benutzernamen ein.", // 263
        "Bitte geben Sie das Passwort ein.", // 264
        "Beim Speichern ist ein interner Fehler aufgetreten. Details stehen in der Protokolldatei.", // 265
        "Bitte wählen Sie mindestens einen Wochentag aus.", // 266
        "Bitte geben Sie die Startzeit ein.", // 267
        "Die Startzeit ist ungültig (hh:mm).", // 268
        "Bitte geben Sie die Endzeit ein.", // 269
        "Die Endzeit ist ungültig (hh:mm).", // 270
        "Bitte geben Sie mindestens einen Empfänger ein.", // 271
        "Die E-Mail-Adresse '{0}' ist ungültig.", // 272
        "Die Startzeit muss vor der Endzeit liegen.", // 273
        "Bitte geben Sie einen Namen ein.", // 274
        "", // 275
        "", // 276
        "Die Anmeldung ist fehlgeschlagen. Prüfen Sie Benutzername, Passwort und Ihre PBX-Administrationsrechte.", // 277
        "Bitte geben Sie einen Namen für die Warteschlange ein.", // 278
        "Bitte geben Sie die maximale Wartezeit ein.", // 279
        "Die maximale Wartezeit muss eine Zahl sein.", // 280
        "", // 281
        "Die Weiterleitungsnummer nach der maximalen Wartezeit darf nur Ziffern enthalten.", // 282
        "", // 283
        "Die Weiterleitungsnummer, wenn kein Agent angemeldet ist, darf nur Ziffern enthalten.", // 284
        "Bitte geben Sie die Nachbearbeitungszeit ein.", // 285
        "Die Nachbearbeitungszeit muss eine Zahl sein.", // 286
        "Verwaltung", // 287
        "Auswertungen", // 288
        "Bitte geben Sie die Sendezeit ein.", // 289
        "Die Sendezeit ist ungültig (hh:mm).", // 290
        "Zugriff verweigert", // 291
        "Die Verwaltung der Warteschlangen ist noch nicht eingerichtet. Melden Sie sich mit einem PBX-Administrator an, der Benutzer und Warteschlangen anlegen darf.", // 292
        "Sie dürfen keine Warteschlangen anlegen. Dazu sind PBX-Rechte für die Benutzer- und die Serververwaltung erforderlich.", // 293
        "Die E-Mail-Einstellungen wurden gespeichert.", // 294
        "Ein Passwort ist gespeichert.", // 295
        "Verfügbar", // 296
        "Besetzt", // 297
        "Nachbearbeitung", // 298
        "Nicht angemeldet", // 299
        "Der Wochenbericht umfasst die Vorwoche und wird einmal pro Woche versendet.", // 300
        "Der Monatsbericht umfasst den Vormonat und wird einmal pro Monat versendet.", // 301
        "Klingelzeit pro Agent:", // 302
        "Bitte geben Sie die Klingelzeit ein.", // 303
        "Die Klingelzeit muss eine Zahl sein.", // 304
        "Agenten dürfen ihre Einstellungen ändern:", // 305
        "PBX-Server", // 306
        "Warteschlangenlänge", // 307
        "Verzögerung", // 308
        "Priorität", // 309
        "Normal", // 310
        "Hoch", // 311
        "Niedriger als normal", // 312
        "Niedrig", // 313
        "keine", // 314
        "ab", // 315
        "wartenden Anrufen", // 316
        "", // 317
        "sofort", // 318
        "nach", // 319
        "", // 320
        "Sekunden", // 321
        "Version:", // 322
        "Keine gültige Lizenz oder mehr aktive Warteschlangen als lizenziert.", // 323
        "Die Klingelzeit muss zwischen 5 und 180 Sekunden liegen.", // 324
        "Einstellungen", // 325
        "Datenaufbewahrung", // 326
        "Verzeichnis (LDAP)", // 327
        "Daten, die älter als die angegebene Anzahl von Tagen sind, werden automatisch gelöscht.", // 328
        "Anruferdaten:", // 329
        "E-Mail-Daten:", // 330
        "Benutzerdaten:", // 331
        "Tage", // 332
        "Bitte geben Sie die Anzahl der Tage für die Anruferdaten ein.", // 333
        "Die Anzahl der Tage für die Anruferdaten muss eine Zahl sein.", // 334
        "Bitte geben Sie die Anzahl der Tage für die E-Mail-Daten ein.", // 335
        "Die Anzahl der Tage für die E-Mail-Daten muss eine Zahl sein.", // 336
        "Bitte geben Sie die Anzahl der Tage für die Benutzerdaten ein.", // 337
        "Die Anzahl der Tage für die Benutzerdaten muss eine Zahl sein.", // 338
        "Die Aufbewahrungseinstellungen wurden gespeichert.", // 339
        "Anrufernamen können in einem Verzeichnisserver (LDAP) nachgeschlagen werden.", // 340
        "Server:", // 341
        "Port:", // 342
        "SSL verwenden", // 343
        "Authentifizierung erforderlich", // 344
        "Benutzername:", // 345
        "Passwort:", // 346
        "Bitte geben Sie den LDAP-Server ein.", // 347
        "Bitte geben Sie den LDAP-Port ein.", // 348
        "Der LDAP-Port muss eine Zahl sein.", // 349
        "Bitte geben Sie den LDAP-Benutzernamen ein.", // 350
        "Bitte geben Sie das LDAP-Passwort ein.", // 351
        "Die Verzeichniseinstellungen wurden gespeichert.", // 352
        "", // 353
        "", // 354
        "Wallboards", // 355
        "Wartemusik:", // 356
        "(Standard)", // 357
        "Statistik pro Benutzer einschließen:", // 358
        "Wallboards zeigen aktuelle Kennzahlen der Warteschlangen. Ein Wallboard wird über seinen Link geöffnet.", // 359
        "Wallboards suchen", // 360
        "Name", // 361
        "Sprache", // 362
        "Darstellung", // 363
        "", // 364
        "Diagramm", // 365
        "Tabelle", // 366
        "Wallboard [Name] bearbeiten", // 367
        "Neues Wallboard", // 368
        "Legen Sie ein neues Wallboard an.", // 369
        "Ändern Sie die Einstellungen dieses Wallboards.", // 370
        "Name:", // 371
        "Anzeigename:", // 372
        "Darstellung:", // 373
        "Diagramm", // 374
        "Tabelle", // 375
        "Aktualisierung (Sekunden):", // 376
        "Schwellenwerte", // 377
        "Wartende Anrufe:", // 378
        "Agenten besetzt:", // 379
        "Agenten verfügbar:", // 380
        "Durchschnittliche Wartezeit:", // 381
        "Servicelevel:", // 382
        "Verpasste Anrufe:", // 383
        "", // 384
        "", // 385
        "", // 386
        "", // 387
        "", // 388
        "", // 389
        "", // 390
        "", // 391
        "", // 392
        "", // 393
        "", // 394
        "", // 395
        "", // 396
        "", // 397
        "", // 398
        "", // 399
        "Bericht anfordern", // 400
        "Einen Bericht für einen vergangenen Zeitraum jetzt senden.", // 401
        "Bericht:", // 402
        "Bericht auswählen", // 403
        "Zeitraum:", // 404
        "Zeitraum auswählen", // 405
        "Noch keine Daten vorhanden", // 406
        "Anfordern", // 407
        "Der Bericht wurde angefordert und wird in Kürze per E-Mail versendet.", // 408
        "Der Bericht konnte nicht angefordert werden.", // 409
        "Link", // 410
        "", // 411
        "Möchten Sie das ausgewählte Wallboard wirklich löschen?", // 412
        "Möchten Sie die ausgewählten Wallboards wirklich löschen?", // 413
        "Möchten Sie die ausgewählten Benutzer wirklich löschen?", // 414
        "Möchten Sie die ausgewählten Warteschlangen wirklich löschen?", // 415
        "Möchten Sie die ausgewählten Berichte wirklich löschen?", // 416
        "Verzeichnissuche aktivieren", // 417
        "", // 418
        "Eine Skriptaktualisierung steht aus. Melden Sie sich einmal mit einem PBX-Administratorkonto an, um sie abzuschließen.", // 419
        "Anrufverteilung:", // 420
        "Am längsten freier Agent", // 421
        "Reihum", // 422
        "Alle Agenten gleichzeitig", // 423
        "Eigenen Suchfilter verwenden", // 424
        "", // 425
        "Bitte geben Sie den Suchfilter ein.", // 426
        "", // 427
        "", // 428
        "", // 429
        "Typ:", // 430
        "Warteschlangen", // 431
        "Agenten", // 432
        "Zugriff:", // 433
        "Nur Administratoren", // 434
        "Agenten der Warteschlangen", // 435
        "Alle", // 436
        "Diese Schwellenwerte für [queuename] auf allen Wallboards verwenden", // 437
        "Standardlizenzen:", // 438
        "Erweiterte Lizenzen:", // 439
        "Es wurden Lizenzen aus zwei verschiedenen Quellen gefunden. Bitte prüfen Sie Ihre Lizenzierung.", // 440
        "Jeder Anruf geht an den Agenten, der am längsten frei ist.", // 441
        "Die Anrufe werden den Agenten der Reihe nach angeboten.", // 442
        "Jeder Anruf klingelt bei allen freien Agenten gleichzeitig; wer zuerst annimmt, erhält den Anruf.", // 443
        "Wiederholte Anrufer:", // 444
        "Keine besondere Behandlung", // 445
        "Zum letzten Agenten leiten, sobald dieser frei ist", // 446
        "Zum nächsten Agenten der Warteschlange leiten", // 447
        "Wenn der Anrufer innerhalb der letzten", // 448
        "Sekunden angerufen hat,", // 449
        "bis zu", // 450
        "Sekunden auf den letzten Agenten warten.", // 451
        "", // 452
        "", // 453
        "", // 454
        "", // 455
        "Nachbearbeitungsmodus:", // 456
        "Normal", // 457
        "Automatische Nachbearbeitung ein", // 458
        "Automatische Nachbearbeitung aus", // 459
        "Nach Priorität", // 460
        "Jeder Anruf geht an den freien Agenten mit der höchsten Priorität in dieser Warteschlange.", // 461
        "Sprache", // 462
        "Anrufkategorien", // 463
        "Standardsprache für neue Warteschlangen, Berichte und Wallboards.", // 464
        "Die Sprache wurde gespeichert.", // 465
        "Kategorien, die Agenten den Anrufen zuordnen.", // 466
        "Anrufkategorien suchen", // 467
        "Anrufkategorie", // 468
        "ID", // 469
        "Anrufkategorie [Name] bearbeiten", // 470
        "Neue Anrufkategorie", // 471
        "Ändern Sie diese Anrufkategorie.", // 472
        "Legen Sie eine neue Anrufkategorie an.", // 473
        "Name:", // 474
        "", // 475
        "Warteposition ansagen:", // 476
        "Rückruf anbieten:", // 477
        "Nein", // 478
        "Ja", // 479
        "", // 480
        "", // 481
        "Anrufe kategorisieren:", // 482
        "", // 483
        "", // 484
        "", // 485
        "", // 486
        "Verfügbare Anrufkategorien", // 487
        "Anrufkategorien dieser Warteschlange", // 488
        "Die Anmeldung ist wegen eines Systemfehlers nicht möglich. Details stehen in der Protokolldatei.", // 489
        "Anruf als gültig zählen nach", // 490
        "Sekunden", // 491
        "", // 492
        "", // 493
        "Hier ablegen", // 494
        "Warteschlangen und Agenten", // 495
        "", // 496
        "", // 497
        "Erweiterte Nachbearbeitung", // 498
        "Möchten Sie die ausgewählte Anrufkategorie wirklich löschen?", // 499
        "Möchten Sie die ausgewählten Anrufkategorien wirklich löschen?", // 500
        "", // 501
        "Feste Zeit", // 502
        "Manuell", // 503
    };
}
