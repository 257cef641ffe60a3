// Retention, LDAP and default language, from the Settings section of the menu.
const { test } = require('node:test');
const assert = require('node:assert');
const { adminSession, click, sql, settle } = require('./page');

// Opens a Settings entry (retention but108, LDAP but109, language but110), expanding the sections.
async function menu(page, button) {
    if (!(await page.isVisible('#but107'))) await click(page, '#but101');
    if (!(await page.isVisible(button))) await click(page, '#but107');
    await click(page, button);
}

const setting = name => sql(`select settingvalue from svg_ta_globalsettings where settingname = '${name}'`);
const inputs = (page, ids) => Promise.all(ids.map(id => page.inputValue(`#${id}`)));
const DAYS = ['callerinfo', 'mailinfo', 'userinfo'];

test('retention shows the stored days and Save stores them', () => adminSession(async page => {
    await menu(page, '#but108');
    assert.deepStrictEqual(await inputs(page, DAYS), ['7', '7', '62']);
    await page.fill('#callerinfo', '10');
    await page.fill('#userinfo', '90');
    await click(page, '#saveretention');
    assert.strictEqual(await page.textContent('#erroradmin'), 'The retention settings have been saved.');
    assert.deepStrictEqual(['caller', 'mail', 'user'].map(s => setting(`${s}informationretentiondays`)), ['10', '7', '90']);
    await click(page, '#but100');
    await menu(page, '#but108');
    assert.deepStrictEqual(await inputs(page, DAYS), ['10', '7', '90']);
}));

test('retention refuses a day count that is not a number', () => adminSession(async page => {
    await menu(page, '#but108');
    const before = setting('mailinformationretentiondays');
    await page.fill('#mailinfo', 'week');
    await click(page, '#saveretention');
    assert.strictEqual(await page.textContent('#erroradmin'), 'The number of days for e-mail information must be a number.');
    assert.strictEqual(setting('mailinformationretentiondays'), before);
}));

test('LDAP: the boxes enable their fields, Save stores the settings and the protected password, the form reopens with them', () => adminSession(async page => {
    await menu(page, '#but109');
    const enabled = ids => Promise.all(ids.map(id => page.isEnabled(`#${id}`)));
    assert.deepStrictEqual(await enabled(['ldapserver', 'ldapenableauth']), [false, false]);
    await page.check('#ldapenableldap');
    assert.deepStrictEqual(await enabled(['ldapserver', 'ldapport', 'ldapanothernode', 'ldapenableauth', 'ldapnode', 'ldapusername']),
        [true, true, true, true, false, false]);
    await page.check('#ldapanothernode');
    await page.check('#ldapenableauth');
    assert.deepStrictEqual(await enabled(['ldapnode', 'ldapusername', 'ldappassword']), [true, true, true]);
    await page.fill('#ldapserver', 'ldap.example.net');
    await page.fill('#ldapport', '389');
    await page.fill('#ldapnode', '(telephoneNumber={0})');
    await page.fill('#ldapusername', 'reader');
    await page.fill('#ldappassword', 'secret'.repeat(60)); // protected, longer than 512 bytes
    await click(page, '#saveldap');
    assert.strictEqual(await page.textContent('#erroradmin'), 'The directory settings have been saved.');
    assert.deepStrictEqual(['enableldap', 'server', 'port', 'authorisation', 'searchstring', 'username'].map(s => setting(`ldap${s}`)),
        ['1', 'ldap.example.net', '389', '2', '(telephoneNumber={0})', 'reader']);
    assert.strictEqual(sql("select instr(settingbinvalue, 'secret') from svg_ta_globalsettings where settingname = 'ldappassword'"), '0');
    await click(page, '#but100');
    await menu(page, '#but109');
    assert.deepStrictEqual(await inputs(page, ['ldapserver', 'ldapport', 'ldapnode', 'ldapusername']),
        ['ldap.example.net', '389', '(telephoneNumber={0})', 'reader']);
    assert.ok(await page.isChecked('#ldapenableldap') && await page.isChecked('#ldapanothernode') && await page.isChecked('#ldapenableauth'));
}));

test('LDAP: turned back on, or after a refused save, the form keeps the boxes as set and the next save stores them', () => adminSession(async page => {
    await menu(page, '#but109');
    const saved = 'The directory settings have been saved.';
    await page.uncheck('#ldapenableldap');
    await click(page, '#saveldap');
    assert.strictEqual(setting('ldapenableldap'), '0');
    await click(page, '#but100');
    await menu(page, '#but109');
    await page.check('#ldapenableldap');
    await page.uncheck('#ldapenableauth');
    await page.uncheck('#ldapanothernode');
    await click(page, '#saveldap');
    assert.strictEqual(await page.textContent('#erroradmin'), saved);
    assert.deepStrictEqual(['enableldap', 'authorisation', 'searchstring'].map(s => setting(`ldap${s}`)), ['1', '0', '(searchNumber={0})']);
    await page.check('#ldapanothernode');
    await page.check('#ldapenableauth');
    await page.fill('#ldapnode', '(mobile={0})');
    await page.fill('#ldapusername', 'lookup');
    await page.fill('#ldappassword', 'secret');
    await page.fill('#ldapport', '63six');
    await click(page, '#saveldap');
    assert.strictEqual(await page.textContent('#erroradmin'), 'The LDAP port must be a number.');
    await page.fill('#ldapport', '636');
    await page.fill('#ldappassword', 'secret');
    await click(page, '#saveldap');
    assert.strictEqual(await page.textContent('#erroradmin'), saved);
    assert.deepStrictEqual(['port', 'authorisation', 'searchstring', 'username'].map(s => setting(`ldap${s}`)),
        ['636', '2', '(mobile={0})', 'lookup']);
}));

test('the default language is stored and new queues and reports start with it', () => adminSession(async page => {
    await menu(page, '#but110');
    await page.check('#deflan_1');
    await click(page, '#savelanguage');
    assert.strictEqual(await page.textContent('#erroradmin'), 'The language has been saved.');
    assert.strictEqual(setting('default_vg_language'), '1');
    await click(page, '#but103');
    await click(page, '#butadminadd4');
    assert.strictEqual(await page.inputValue('#langqueue'), '1');
    await click(page, '#canceledit4');
    await page.evaluate(() => { leftpanel(6); document.getElementById('CancelRef').click(); });
    await settle(page);
    await click(page, '#butadminadd6');
    assert.strictEqual(await page.inputValue('#language'), '1');
    await click(page, '#canceledit6');
    await menu(page, '#but110');
    await page.check('#deflan_0');
    await click(page, '#savelanguage');
    assert.strictEqual(setting('default_vg_language'), '0');
}));
