// Sign in, refusal, sign off, language, licence warning.
const { test } = require('node:test');
const assert = require('node:assert');
const { session, click, signIn, signInHome, sql, settle } = require('./page');

test('the first sign-in on a new database sets up, mirrors the PBX users and opens the wizard', () => session(async page => {
    assert.strictEqual(sql("select count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated'"), '0');
    await signIn(page);
    assert.ok(await page.isVisible('#but03_1'), 'wizard step 1 with its skip button');
    assert.strictEqual(sql("select count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated'"), '1');
    assert.ok(Number(sql("select count(*) from svg_ta_swyxusers where swyxusername = 'Anna Berg'")) === 1);
    assert.ok(Number(sql('select count(*) from svg_ta_swyxgroups')) > 0);
}));

test('a wrong password shows the denied panel, and Back leads to the login panel', () => session(async page => {
    await signIn(page, 'administrator', 'wrong');
    assert.ok(await page.isVisible('#denied'));
    await click(page, '#backto');
    assert.ok(await page.isVisible('#but0'));
}));

test('sign off clears the session and shows the login panel', () => session(async page => {
    await signIn(page);
    await click(page, '#logoff');
    assert.ok(await page.isVisible('#but0'));
    await page.reload();
    await settle(page);
    assert.ok(await page.isVisible('#but0'), 'still signed off after a reload');
}));

test('the flags switch the texts, store the language and a new session starts in it', async () => {
    await session(async page => {
        await click(page, '#englishflag');
        assert.match(await page.textContent('#lab0'), /Administration/);
        assert.strictEqual(sql("select settingvalue from svg_ta_globalsettings where settingname = 'adminlanguage'"), '1');
        await click(page, '#germanflag');
        assert.match(await page.textContent('#lab0'), /Verwaltung/);
        await click(page, '#englishflag');
    });
    await session(async page => assert.match(await page.textContent('#lab0'), /Administration/));
});

test('the warning sign re-reads the refused licence and shows warning 323, as the home page does', () => session(async page => {
    const warning = 'No valid license, or more active queues than licensed.';
    await signInHome(page);
    await click(page, '#warningsign');
    assert.strictEqual(await page.getAttribute('#warningsign', 'title'), warning);
    assert.strictEqual(await page.textContent('#lab27home'), warning);
}));
